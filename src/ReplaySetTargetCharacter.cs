/*
 * Records a marker that sets a target character, by actor name, for the named actor over a
 * duration. It is stamped with the current timeline time and filed through
 * ReplayHandler.AddMarker.
 */
using UnityEngine;

public class ReplaySetTargetCharacter : ReplayMarker
{
    public string m_TargetActorName;

    public static void AddReplaySetTargetCharacter( string actor_name, float duration, string target_name )
    {
        ReplaySetTargetCharacter replay_move = new ReplaySetTargetCharacter();

        replay_move.m_ActorName = actor_name;
        replay_move.m_Timestamp = TimelineHandler.Instance.GetTime();
        replay_move.m_Duration = duration;
        replay_move.m_TargetActorName = target_name;

        ReplayHandler.Instance.AddMarker( replay_move );
    }
}
