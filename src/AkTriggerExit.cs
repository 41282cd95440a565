using UnityEngine;

/// Trigger an AkEvent when the OnTriggerExit() Unity event is received.
/// \sa
/// - \ref workingwithsounds_akevent
/// - \ref workingwithmotion
/// - \ref integrating_unity_triggers
public class AkTriggerExit : AkTriggerBase
{
	/// <summary>
	/// The node that will trigger this instance of AkTriggerBase. If left empty, this instance of AkTriggerBase will respond to all game objects that trigger its callback.
	/// </summary>
	public GameObject triggerObject;

	/// <summary>
	/// Without a delegate this does nothing. A null triggerObject lets every exiting collider fire.
	/// </summary>
	void OnTriggerExit(Collider in_other)
	{
		if(triggerDelegate != null)
		{
            if(triggerObject == null || triggerObject == in_other.gameObject)
                triggerDelegate(in_other.gameObject);
        }
	}
}
