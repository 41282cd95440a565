/*
 * Records a marker in which the named actor tracks another actor with its gun for a duration,
 * optionally snapping the aim. It is stamped with the current timeline time.
 */
using UnityEngine;

public class ReplayGunAimTrack : ReplayMarker
{
    public string m_TargetActorName;
    public bool m_SnapAim;

    /// <summary>
    /// snap_aim is false when the caller omits it.
    /// </summary>
    public static void AddReplayGunAimTrack( string actor_name, float duration, string target_name, bool snap_aim = false )
    {
        ReplayGunAimTrack replay_move = new ReplayGunAimTrack();

        replay_move.m_ActorName = actor_name;
        replay_move.m_Timestamp = TimelineHandler.Instance.GetTime();
        replay_move.m_Duration = duration;
        replay_move.m_TargetActorName = target_name;
        replay_move.m_SnapAim = snap_aim;

        ReplayHandler.Instance.AddMarker( replay_move );
    }
}
