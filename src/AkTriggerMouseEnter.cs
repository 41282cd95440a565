using UnityEngine;

/// Trigger an AkEvent when the OnMouseEnter() Unity event is received.
/// \sa
/// - \ref workingwithsounds_akevent
/// - \ref workingwithmotion
/// - \ref integrating_unity_triggers
public class AkTriggerMouseEnter : AkTriggerBase
{
	/// <summary>
	/// Mouse events carry no other object, so null is passed.
	/// </summary>
	void OnMouseEnter()
	{
		if(triggerDelegate != null)
			triggerDelegate(null);
	}
}
