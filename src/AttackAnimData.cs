/*
 * Describes one attack animation for the rigs in its mask. It holds a variation and reaction type,
 * an intro data reference, five lists of clip sets, and default and angle-additive clip names read
 * through getters. Each clip set pairs a clip name with a distance and four angles. Searches can
 * filter a list by distance, collect every set at an exact angle, or pick one set by angle in
 * exact or best-match mode. Every angle search rounds the input to whole degrees before comparing
 * floats for equality, and each AngleType reads its own angle field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AttackAnimData : ScriptableObject
{
    /// <summary>
    /// Selects which AttackClipSet angle field an angle search compares against.
    /// </summary>
    public enum AngleType
    {
        ToTarget,
        JudoThrowEnd,
        StepStrikeFacing,
        TargetFacing,
    };

    [System.Serializable]
    public class DistanceClipAngleContainer
    {
        public int m_Distance;
        public List<ClipAngle> m_ClipAngleList;
    }

    [System.Serializable]
    public class ClipAngle
    {
        [AnimationCache]
        public string m_Clip;
        public float m_Angle;
    }

    /// <summary>
    /// Stored as a flag mask; AttackAnimCollection.GetData tests it against the requested rig with
    /// UtilN.HasAnyFlag.
    /// </summary>
    [BitMask(typeof(RigType))]
    [SerializeField]
    public RigType m_RigType;
    /// <summary>
    /// AttackAnimCollection skips one entry whose variation equals the previous one, to vary
    /// consecutive picks.
    /// </summary>
    public AnimVariation m_Variation;
    public ReactionType m_ReactionType;

    public IntroAnimData m_IntroSet;

    [Header("Clip Sets")]
    public List<AttackClipSet> m_IntroClipSet;
    public List<AttackClipSet> m_SustainClipSet;
    /// <summary>
    /// AttackAnimCollection only selects this asset when this list holds a set at the exact
    /// target-facing angle.
    /// </summary>
    public List<AttackClipSet> m_ExecuteClipSet;
    public List<AttackClipSet> m_DecayClipSet;
    public List<AttackClipSet> m_ReleaseClipSet;

    [Header("Defaults")]
    [AnimationCache]
    [SerializeField]
    string m_DefaultIntro;
    [AnimationCache]
    [SerializeField]
    string m_Sustain;
    [AnimationCache]
    [SerializeField]
    string m_Execute;
    [AnimationCache]
    [SerializeField]
    string m_Decay;
    [AnimationCache]
    [SerializeField]
    string m_Release;
    [Header("Angle Additive")]
    [AnimationCache]
    [SerializeField]
    string m_AngleAddLeft;
    [AnimationCache]
    [SerializeField]
    string m_AngleAddRight;
    [AnimationCache]
    [SerializeField]
    string m_AngleAddLeftClose;
    [AnimationCache]
    [SerializeField]
    string m_AngleAddRightClose;

    [System.Serializable]
    public class AttackClipSet
    {
        [AnimationCache]
        public string m_Clip;
        public int m_Distance;
        /// <summary>
        /// Because inputs are rounded before equality tests, an authored value with a fractional
        /// part, such as 30.5, never matches exactly.
        /// </summary>
        public float m_AngleToTarget;
        public float m_TargetFacingAngle;
        public float m_JudoThrowEndAngle;
        public float m_StepStrikeFacingAngle;

        /// <summary>
        /// Prints only the clip name, the angle to target and the target-facing angle; distance and
        /// the other two angles are left out.
        /// </summary>
        public override string ToString() { return m_Clip + " " + m_AngleToTarget.ToString() + " " + m_TargetFacingAngle.ToString(); }
    }

    public string GetDefaultIntro()
    {
        return m_DefaultIntro;
    }

    public string GetDefaultSustain()
    {
        return m_Sustain;
    }

    public string GetDefaultExecute()
    {
        return m_Execute;
    }

    public string GetDefaultDecay()
    {
        return m_Decay;
    }

    public string GetDefaultRelease()
    {
        return m_Release;
    }

    /// <summary>
    /// The close flag picks the close-range additive.
    /// </summary>
    public string GetAngleAddLeft(bool close)
    {
        return close ? m_AngleAddLeftClose : m_AngleAddLeft;
    }

    public string GetAngleAddRight(bool close)
    {
        return close ? m_AngleAddRightClose : m_AngleAddRight;
    }

    public static float GetNormalizedAngleInput(float angle)
    {
        return MathN.Map(angle, -90, 90, -1, 1);
    }

    /// <summary>
    /// Returns a new list in set_list order, empty when no distance matches; a null set_list throws
    /// at the foreach.
    /// </summary>
    public List<AttackClipSet> GetClipSetListByDistance(List<AttackClipSet> set_list, int input_distance)
    {
        List<AttackClipSet> clip_set_list = new List<AttackClipSet>();
        foreach (AttackClipSet set in set_list)
        {
            if (set.m_Distance == input_distance)
                clip_set_list.Add(set);
        }

        return clip_set_list;
    }

    /// <summary>
    /// Input is rounded first because matching uses float equality against whole-degree authored
    /// angles.
    /// </summary>
    public List<AttackClipSet> GetAllClipSetsByAngle(List<AttackClipSet> set_list, AngleType angle_type, float input_angle)
    {
        List<AttackClipSet> facing_clip_set_list = new List<AttackClipSet>();

        // Mathf.Round sends exact halves to the even neighbour, so 44.5 becomes 44 and 45.5
        // becomes 46, and both miss a set authored at 45.
        input_angle = Mathf.Round(input_angle);

        // Get all that have exact same angles
        if (angle_type == AngleType.ToTarget)
        {
            foreach (AttackClipSet set in set_list)
            {
                if (set.m_AngleToTarget == input_angle)
                    facing_clip_set_list.Add(set);
            }
        }
        else if (angle_type == AngleType.JudoThrowEnd)
        {
            foreach (AttackClipSet set in set_list)
            {
                if (set.m_JudoThrowEndAngle == input_angle)
                    facing_clip_set_list.Add(set);
            }
        }
        else if (angle_type == AngleType.TargetFacing)
        {
            foreach (AttackClipSet set in set_list)
            {
                if (set.m_TargetFacingAngle == input_angle)
                    facing_clip_set_list.Add(set);
            }
        }
        else if (angle_type == AngleType.StepStrikeFacing)
        {
            foreach (AttackClipSet set in set_list)
            {
                if (set.m_StepStrikeFacingAngle == input_angle)
                    facing_clip_set_list.Add(set);
            }
        }

        return facing_clip_set_list;
    }

    public AttackClipSet GetClipByAngleBest(List<AttackClipSet> clip_list, AngleType angle_type, float input_angle)
    {
        // Both a null list and an empty list take this path.
        if (clip_list == null || clip_list.Count == 0)
        {
            Debug.Log("Clip list was null!");
            return null;
        }

        input_angle = Mathf.Round(input_angle);

        // StepStrikeFacing has no case here, so best-match mode always returns null for it.
        switch (angle_type)
        {
            case AngleType.ToTarget: return GetClipByAngleToTarget(clip_list, input_angle, false);
            case AngleType.JudoThrowEnd: return GetClipByJudoThrowEndAngle(clip_list, input_angle, false);
            case AngleType.TargetFacing: return GetClipByTargetFacingAngle(clip_list, input_angle, false);
        }

        return null;
    }

    public AttackClipSet GetClipByAngleExact(List<AttackClipSet> clip_list, AngleType angle_type, float input_angle)
    {
        if (clip_list == null || clip_list.Count == 0)
        {
            Debug.Log("Clip list was null!");
            return null;
        }

        input_angle = Mathf.Round(input_angle);

        switch (angle_type)
        {
            // Same dispatch as the best-match method, with exact set so that no fallback is chosen
            // and StepStrikeFacing also gives null.
            case AngleType.ToTarget: return GetClipByAngleToTarget(clip_list, input_angle, true);
            case AngleType.JudoThrowEnd: return GetClipByJudoThrowEndAngle(clip_list, input_angle, true);
            case AngleType.TargetFacing: return GetClipByTargetFacingAngle(clip_list, input_angle, true);
        }

        return null;
    }

    AttackClipSet GetClipByTargetFacingAngle(List<AttackClipSet> clip_list, float input_angle, bool exact)
    {
        // Larger than any gap between degree angles, so the first qualifying entry always becomes
        // the initial best.
        float best_min_distance = 100000;
        // In best mode the index starts at 0, so a non-empty list never yields null: if no entry
        // passes the toward-zero test, the first entry is returned.
        int best_index = exact ? -1 : 0;
        for (int i = 0; i < clip_list.Count; i++)
        {
            // The earliest exact match returns at once in both modes.
            if (clip_list[i].m_TargetFacingAngle == input_angle)
            {
                return clip_list[i];
            }

            if (!exact)
            {
                // Only angles no larger in magnitude than the input compete, and strict < keeps
                // the earlier of equal gaps. With 0, 45 and 90 authored, input 70 excludes 90 and
                // picks 45 (gap 25), while input -70 picks 0, since 45 is 115 away and 90 is
                // excluded.
                float dist = Mathf.Abs(input_angle - clip_list[i].m_TargetFacingAngle);
                if (dist < best_min_distance       // is closer
                    && Mathf.Abs(clip_list[i].m_TargetFacingAngle) <= Mathf.Abs(input_angle)    // is closer to zero
                    )
                {
                    best_index = i;
                    best_min_distance = dist;
                }
            }
        }

        if (best_index < 0)
            return null;

        return clip_list[best_index];
    }

    /// <summary>
    /// Here the nearest search runs only in best-match mode, so exact mode returns null when no
    /// authored angle matches.
    /// </summary>
    AttackClipSet GetClipByAngleToTarget(List<AttackClipSet> clip_list, float input_angle, bool exact)
    {
        float best_min_distance = 100000;
        int best_index = exact ? -1 : 0;
        for (int i = 0; i < clip_list.Count; i++)
        {
            // The ±180 wrap is tested before plain equality. An input of 180 also matches an entry
            // authored at -180 and vice versa, and whichever of the two comes first in the list
            // wins.
            if ((input_angle == 180 || input_angle == -180) && clip_list[i].m_AngleToTarget == -input_angle)
            {
                return clip_list[i];
            }

            if (clip_list[i].m_AngleToTarget == input_angle)
            {
                return clip_list[i];
            }

            // Same toward-zero, strict-nearest rule as the target-facing search, but the ±180 pair
            // only counts as an exact hit: input 170 against an entry at -180 has gap 350 and
            // magnitude 180, so that entry never qualifies.
            float dist = Mathf.Abs(input_angle - clip_list[i].m_AngleToTarget);
            if (!exact && dist < best_min_distance       // is closer
                && Mathf.Abs(clip_list[i].m_AngleToTarget) <= Mathf.Abs(input_angle)    // is closer to zero
                )
            {
                best_index = i;
                best_min_distance = dist;
            }
        }

        if (best_index < 0)
            return null;

        return clip_list[best_index];
    }

    /// <summary>
    /// No toward-zero restriction: the absolutely nearest angle wins, and the nearest search is
    /// skipped in exact mode.
    /// </summary>
    AttackClipSet GetClipByJudoThrowEndAngle(List<AttackClipSet> clip_list, float input_angle, bool exact)
    {
        float best_min_distance = 100000;
        int best_index = exact ? -1 : 0;
        for (int i = 0; i < clip_list.Count; i++)
        {
            if (clip_list[i].m_JudoThrowEndAngle == input_angle)
            {
                return clip_list[i];
            }

            // Ties keep the earlier entry: with -90 then 90 authored and input 0, both are 90 away
            // and -90 is returned. There is no wrap, so 170 against -170 is a gap of 340.
            float dist = Mathf.Abs(input_angle - clip_list[i].m_JudoThrowEndAngle);
            if (!exact && dist < best_min_distance)
            {
                best_index = i;
                best_min_distance = dist;
            }
        }

        if (best_index < 0)
            return null;

        return clip_list[best_index];
    }
}
