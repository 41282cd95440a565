/*
 * Records a timeline particle of a given type at a position and rotation for an actor, lasting the
 * given duration. It is stamped with the current timeline time and filed through
 * ReplayHandler.AddMarker.
 */
using UnityEngine;

public class ReplayTimelineParticle : ReplayMarker
{
    public TimelineParticle.ParticleType m_ParticleType;
    public Vector3 m_Position;
    public Quaternion m_Rotation;

    public static void AddReplayTimelineParticle(string actor_name, float duration, TimelineParticle.ParticleType type, Vector3 pos, Quaternion rot)
    {
        ReplayTimelineParticle replay_timeline = new ReplayTimelineParticle();

        replay_timeline.m_ActorName = actor_name;
        replay_timeline.m_Timestamp = TimelineHandler.Instance.GetTime();
        replay_timeline.m_Duration = duration;
        replay_timeline.m_ParticleType = type;
        replay_timeline.m_Position = pos;
        replay_timeline.m_Rotation = rot;

        ReplayHandler.Instance.AddMarker(replay_timeline);
    }
}
