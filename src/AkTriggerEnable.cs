using UnityEngine;

/// Trigger an AkEvent when the OnEnable() Unity event is received.
/// \sa
/// - \ref workingwithsounds_akevent
/// - \ref workingwithmotion
/// - \ref integrating_unity_triggers
public class AkTriggerEnable : AkTriggerBase
{
	/// <summary>
	/// OnEnable has no other object, so the delegate gets null.
	/// </summary>
	void OnEnable()
	{
		if(triggerDelegate != null)
			triggerDelegate(null);
	}
}
