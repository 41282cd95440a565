/*
 * Records a shot effect from a start point to an end point for an actor, flagged as thrown or not.
 * It is stamped with the current timeline time and filed through ReplayHandler.AddMarker.
 */
using UnityEngine;

public class ReplayBulletEffect : ReplayMarker
{
    public Vector3 m_StartPoint;
    public Vector3 m_EndPoint;
    /// <summary>
    /// Defaults to false; AddReplayBullet always overwrites it with the caller's value.
    /// </summary>
    public bool m_ThrowMode = false;

    public static void AddReplayBullet( string actor_name, float duration, Vector3 start_point, Vector3 end_point, bool throw_mode )
    {
        ReplayBulletEffect replay_move = new ReplayBulletEffect();

        replay_move.m_ActorName = actor_name;
        replay_move.m_Timestamp = TimelineHandler.Instance.GetTime();
        replay_move.m_Duration = duration;
        replay_move.m_StartPoint = start_point;
        replay_move.m_EndPoint = end_point;
        replay_move.m_ThrowMode = throw_mode;

        ReplayHandler.Instance.AddMarker( replay_move );
    }
}
