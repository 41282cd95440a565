/*
 * Defines ReplayMarker, the base record that every replay marker extends, and ReplayMove, which
 * records an actor moving and turning to an end pose over a duration, optionally with a quick
 * rotation.
 */
using UnityEngine;

[System.Serializable]
public class ReplayMarker
{
    /// <summary>
    /// The timeline time in seconds at which playback hands the marker to its actor.
    /// </summary>
    public double m_Timestamp;
    public string m_ActorName;
    public float m_Duration;
    /// <summary>
    /// Reset to 0 on every marker when a replay starts.
    /// </summary>
    public float m_Progress;
}

public class ReplayMove : ReplayMarker {

    public Vector3 m_MoveEndPoint;

    /// <summary>
    /// Identity until AddReplayMove sets it; SetInterrupt can overwrite it with the pose at the
    /// moment of interruption.
    /// </summary>
    public Quaternion m_RotationEndPoint = Quaternion.identity;

    public bool m_QuickRot;

    public static void AddReplayMove( string actor_name, float duration, Vector3 end_point, Quaternion end_rotation, bool quick_rot = false, string debug_add = "" )
    {
        ReplayMove replay_move = new ReplayMove();

        replay_move.m_Timestamp = TimelineHandler.Instance.GetTime();
        replay_move.m_ActorName = actor_name;
        replay_move.m_Duration = duration;
        replay_move.m_MoveEndPoint = end_point;
        replay_move.m_RotationEndPoint = end_rotation;
        replay_move.m_QuickRot = quick_rot;

        ReplayHandler.Instance.AddMarker( replay_move );
    }
}
