using UnityEngine;

/// Trigger an AkEvent when the OnMouseDown() Unity event is received.
/// \sa
/// - \ref workingwithsounds_akevent
/// - \ref workingwithmotion
/// - \ref integrating_unity_triggers
public class AkTriggerMouseDown : AkTriggerBase
{
	/// <summary>
	/// Mouse events carry no other object, so null is passed.
	/// </summary>
	void OnMouseDown()
	{
		if(triggerDelegate != null)
			triggerDelegate(null);
	}
}
