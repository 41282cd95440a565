using UnityEngine;

/// Trigger an AkEvent when the OnTriggerEnter() Unity event is received.
/// \sa
/// - \ref workingwithsounds_akevent
/// - \ref workingwithmotion
/// - \ref integrating_unity_triggers
public class AkTriggerEnter : AkTriggerBase
{
	/// <summary>
	/// The node that will trigger this instance of AkTriggerBase. If left empty, this instance of AkTriggerBase will respond to all game objects that trigger its callback.
	/// </summary>
	public GameObject triggerObject;

	/// <summary>
	/// Without a delegate this does nothing. A null triggerObject lets every entering collider
	/// fire.
	/// </summary>
	void OnTriggerEnter(Collider in_other)
	{
		if(triggerDelegate != null)
		{
            if(triggerObject == null || triggerObject == in_other.gameObject)
                triggerDelegate(in_other.gameObject);
        }
	}
}
