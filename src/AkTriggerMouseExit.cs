using UnityEngine;

/// Trigger an AkEvent when the OnMouseExit() Unity event is received.
/// \sa
/// - \ref workingwithsounds_akevent
/// - \ref workingwithmotion
/// - \ref integrating_unity_triggers
public class AkTriggerMouseExit : AkTriggerBase
{
	/// <summary>
	/// Mouse events carry no other object, so null is passed.
	/// </summary>
	void OnMouseExit()
	{
		if(triggerDelegate != null)
			triggerDelegate(null);
	}
}
