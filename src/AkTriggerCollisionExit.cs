using UnityEngine;

/// Trigger an AkEvent when the OnCollisionExit() Unity event is received.
/// \sa
/// - \ref workingwithsounds_akevent
/// - \ref workingwithmotion
/// - \ref integrating_unity_triggers
public class AkTriggerCollisionExit : AkTriggerBase
{
	
	/// <summary>
	/// The node that will trigger this instance of AkTriggerBase. If left empty, this instance of AkTriggerBase will respond to all game objects that trigger its callback.
	/// </summary>
	public GameObject triggerObject;

	/// <summary>
	/// Nothing happens without a delegate. A null triggerObject lets any departing object fire it.
	/// </summary>
	void OnCollisionExit(Collision in_other)
	{
		if(triggerDelegate != null)
		
		{
            if(triggerObject == null || triggerObject == in_other.gameObject)
                triggerDelegate(in_other.gameObject);
        }
	}
}
