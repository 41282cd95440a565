/*
 * Records a zero-length replay marker that places an environment weapon, carrying its data name
 * and id, at a given position and rotation. The marker is stamped with the current timeline time
 * and filed under the named actor by ReplayHandler.AddMarker.
 */
using UnityEngine;

public class ReplayAddEnvWeapon : ReplayMarker
{
    public Vector3 m_Position;
    public Quaternion m_Rotation;
    public string m_WeaponData;
    public string m_WeaponID;

    public static void AddReplayAddEnvWeapon( string actor_name, string weapon_data, Vector3 pos, Quaternion rot, string weapon_id )
    {
        ReplayAddEnvWeapon replay_add = new ReplayAddEnvWeapon();

        replay_add.m_ActorName = actor_name;
        replay_add.m_Timestamp = TimelineHandler.Instance.GetTime();
        // With zero duration, this marker can raise the replay's final time only up to its own
        // timestamp.
        replay_add.m_Duration = 0;
        replay_add.m_WeaponData = weapon_data;
        replay_add.m_Position = pos;
        replay_add.m_Rotation = rot;
        replay_add.m_WeaponID = weapon_id;

        ReplayHandler.Instance.AddMarker( replay_add );
    }
}
