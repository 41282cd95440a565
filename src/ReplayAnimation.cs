/*
 * Records a marker that carries a SavePlayable sub-graph for an actor. It is stamped with the
 * current timeline time, lasts the given duration, and is filed under the actor's name by
 * ReplayHandler.AddMarker.
 */
using UnityEngine;

using UnityEngine.Playables;

public class ReplayAnimation : ReplayMarker
{
    public SavePlayable m_PlayableSubGraph;

    public static void AddReplayAnimation( string actor_name, float duration, SavePlayable sub_graph )
    {
        ReplayAnimation replay_move = new ReplayAnimation();

        replay_move.m_ActorName = actor_name;
        replay_move.m_Timestamp = TimelineHandler.Instance.GetTime();
        replay_move.m_Duration = duration;
        replay_move.m_PlayableSubGraph = sub_graph;

        ReplayHandler.Instance.AddMarker( replay_move );
    }
}
