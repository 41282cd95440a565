/*
 * Holds one set of six directional intro clip names per foot pose. GetClipFromPoseAndAngle chains
 * the two lookups: it finds the first set for the pose, then picks a clip by matching the angle
 * against 0, ±60, ±120 and ±180.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class IntroAnimData : ScriptableObject
{
    [Serializable]
    public class MeleeIntroSet
    {

        [AnimationCacheAttribute]
        public string m_ForwardClip;
        [AnimationCacheAttribute]
        public string m_ForwardLeftClip;
        [AnimationCacheAttribute]
        public string m_ForwardRightClip;
        [AnimationCacheAttribute]
        public string m_RearLeftClip;
        [AnimationCacheAttribute]
        public string m_RearRightClip;
        [AnimationCacheAttribute]
        public string m_RearClip;
        [Space(10)]
        public FootPose m_FootPose;
    }

    public List<MeleeIntroSet> m_IntroSetList = new List<MeleeIntroSet>();

    /// <summary>
    /// Logs an error and returns null when no set has the pose; with duplicate poses the first set
    /// wins.
    /// </summary>
    public MeleeIntroSet GetSetFromFootPose(FootPose query)
    {
        for (int i = 0; i < m_IntroSetList.Count; i++)
        {
            if (m_IntroSetList[i].m_FootPose == query)
            {
                return m_IntroSetList[i];
            }
        }

        Debug.LogError("Intro set list not found for foot pose " + query);
        return null;
    }

    /// <summary>
    /// The float switch matches exactly, so callers must snap the angle first: 59.9 returns null,
    /// and -180 and 180 both give the rear clip. For an unlisted angle, set is never dereferenced,
    /// so a null set then simply yields null.
    /// </summary>
    public string GetClipFromSet(MeleeIntroSet set, float angle)
    {
        switch (angle)
        {
            case 0: return set.m_ForwardClip;
            case 60: return set.m_ForwardRightClip;
            case -60: return set.m_ForwardLeftClip;
            case 120: return set.m_RearRightClip;
            case -120: return set.m_RearLeftClip;
            case -180:
            case 180: return set.m_RearClip;
        }

        return null;
    }

    public string GetClipFromPoseAndAngle(FootPose pose, float angle)
    {
        // For a listed angle the pose must have a set, or the null returned by the pose lookup is
        // dereferenced.
        return GetClipFromSet(GetSetFromFootPose(pose), angle);
    }
}
