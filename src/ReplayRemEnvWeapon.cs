/*
 * Records a marker that removes the environment weapon with the given id for an actor. It is
 * stamped with the current timeline time and filed through ReplayHandler.AddMarker.
 */
using UnityEngine;

public class ReplayRemEnvWeapon : ReplayMarker
{
    public string m_weaponID;

    public static void AddReplayRemEnvWeapon( string actor_name, float duration, string weapon_id )
    {
        ReplayRemEnvWeapon replay_move = new ReplayRemEnvWeapon();

        replay_move.m_ActorName = actor_name;
        replay_move.m_Timestamp = TimelineHandler.Instance.GetTime();
        replay_move.m_Duration = duration;
        replay_move.m_weaponID = weapon_id;

        ReplayHandler.Instance.AddMarker( replay_move );
    }
}
