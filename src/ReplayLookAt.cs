/*
 * Records a marker in which the named actor looks at a target actor for a duration. It is stamped
 * with the current timeline time and filed through ReplayHandler.AddMarker.
 */
using UnityEngine;

public class ReplayLookAt : ReplayMarker
{
    public string m_TargetActorName;

    public static void AddReplayLookAt( string actor_name, float duration, string target_name )
    {
        ReplayLookAt replay_move = new ReplayLookAt();

        replay_move.m_ActorName = actor_name;
        replay_move.m_Timestamp = TimelineHandler.Instance.GetTime();
        replay_move.m_Duration = duration;
        replay_move.m_TargetActorName = target_name;

        ReplayHandler.Instance.AddMarker( replay_move );
    }
}
