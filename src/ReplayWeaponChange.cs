/*
 * Records a weapon change marker holding the new weapon data name for the named actor. It is
 * stamped with the current timeline time and filed through ReplayHandler.AddMarker.
 */
using UnityEngine;

public class ReplayWeaponChange : ReplayMarker
{
    public string m_WeaponDataName;

    public static void AddReplayWeaponChange( string actor_name, float duration, string weapon_data )
    {
        ReplayWeaponChange replay_move = new ReplayWeaponChange();

        replay_move.m_ActorName = actor_name;
        replay_move.m_Timestamp = TimelineHandler.Instance.GetTime();
        replay_move.m_Duration = duration;
        replay_move.m_WeaponDataName = weapon_data;

        ReplayHandler.Instance.AddMarker( replay_move );
    }
}
