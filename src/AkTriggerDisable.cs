using UnityEngine;

/// Trigger an AkEvent when the OnDisable() Unity event is received.
/// \sa
/// - \ref workingwithsounds_akevent
/// - \ref workingwithmotion
/// - \ref integrating_unity_triggers
public class AkTriggerDisable : AkTriggerBase
{
	/// <summary>
	/// OnDisable has no other object, so the delegate gets null.
	/// </summary>
	void OnDisable()
	{
		if(triggerDelegate != null)
			triggerDelegate(null);
	}
}
