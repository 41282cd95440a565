using UnityEngine;

/// Trigger an AkEvent when the OnCollisionEnter() Unity event is received.
/// \sa
/// - \ref workingwithsounds_akevent
/// - \ref workingwithmotion
/// - \ref integrating_unity_triggers
public class AkTriggerCollisionEnter : AkTriggerBase
{
	/// <summary>
	/// The node that will trigger this instance of AkTriggerBase. If left empty, this instance of AkTriggerBase will respond to all game objects that trigger its callback.
	/// </summary>
	public GameObject triggerObject;

	/// <summary>
	/// With no delegate set, contacts are ignored. A null triggerObject accepts any colliding
	/// object.
	/// </summary>
	void OnCollisionEnter(Collision in_other)
	{
		if(triggerDelegate != null)
		{
            if(triggerObject == null || triggerObject == in_other.gameObject)
                triggerDelegate(in_other.gameObject);
        }
	}
    /// <summary>
    /// This class also reacts to entering a trigger collider, so one component covers both solid
    /// and trigger contacts.
    /// </summary>
    void OnTriggerEnter(Collider in_other)
    {
        if (triggerDelegate != null)
        {
            if (triggerObject == null || triggerObject == in_other.gameObject)
                triggerDelegate(in_other.gameObject);
        }
    }
}
