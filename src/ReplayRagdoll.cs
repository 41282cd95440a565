/*
 * Records a ragdoll marker that carries a force vector for the named actor. It is stamped with the
 * current timeline time and filed through ReplayHandler.AddMarker.
 */
using UnityEngine;

public class ReplayRagdoll : ReplayMarker
{
    public Vector3 m_Force;

    public static void AddReplayRagdoll( string actor_name, float duration, Vector3 force )
    {
        ReplayRagdoll replay_move = new ReplayRagdoll();

        replay_move.m_ActorName = actor_name;
        replay_move.m_Timestamp = TimelineHandler.Instance.GetTime();
        replay_move.m_Duration = duration;
        replay_move.m_Force = force;

        ReplayHandler.Instance.AddMarker( replay_move );
    }
}
