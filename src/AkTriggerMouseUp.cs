using UnityEngine;

/// Trigger an AkEvent when the OnMouseUp() Unity event is received.
/// \sa
/// - \ref workingwithsounds_akevent
/// - \ref workingwithmotion
/// - \ref integrating_unity_triggers
public class AkTriggerMouseUp : AkTriggerBase
{
	/// <summary>
	/// Mouse events carry no other object, so null is passed.
	/// </summary>
	void OnMouseUp()
	{
		if(triggerDelegate != null)
			triggerDelegate(null);
	}
}
