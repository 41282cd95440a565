/*
 * Stores locomotion clip names for one asset: a default six-way move set, fixed one- to four-step
 * six-way sets, and further single clip names read through getters. GetClipSetFromDistance returns
 * the fixed set for distances 1 to 4 when its forward clip is usable; otherwise it returns the
 * default set, which GetDefaultClipSet flags with m_RevertToForward first. GetClip takes a shorter
 * route that treats only distance 1 specially.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class LocomotionData : ScriptableObject
{
    [Serializable]
    public class SixWayClipSet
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
        /// <summary>
        /// Hidden flag that GetDefaultClipSet sets to true on the default set. Nothing here clears
        /// it, and since SixWayClipSet is a class, it stays set on that shared instance.
        /// </summary>
        [HideInInspector]
        public bool m_RevertToForward;
        public bool m_180TurnLeft = false;

        /// <summary>
        /// Any direction not listed falls back to the forward clip.
        /// </summary>
        public string GetClipFromSixWay(SixWayDirection dir)
        {
            switch (dir)
            {
                case SixWayDirection.Forward: return m_ForwardClip;
                case SixWayDirection.ForwardLeft: return m_ForwardLeftClip;
                case SixWayDirection.ForwardRight: return m_ForwardRightClip;
                case SixWayDirection.RearLeft: return m_RearLeftClip;
                case SixWayDirection.RearRight: return m_RearRightClip;
                case SixWayDirection.Rear: return m_RearClip;
            }
            return m_ForwardClip;
        }
    }

    [Header("Default Sets")]
    [SerializeField]
    private SixWayClipSet m_DefaultMoveSet;
[SerializeField]
    private bool m_LoopForward;
    [SerializeField]
    private bool m_PlayDefaultOutOfDanger;

    [AnimationCacheAttribute]
    public string m_LoopingTwoStep;
    [AnimationCacheAttribute]
    public string m_ThreeStepCap;
    [AnimationCacheAttribute]
    public string m_OneStepLR;
    [AnimationCacheAttribute]
    public string m_OneStepRL;
    [AnimationCacheAttribute]
    [SerializeField]
    private string m_OddNumberedCap;

    [Space(10)]
    [AnimationCacheAttribute]
    [SerializeField]
    private string m_NoHoldingGunAdd;
    [AnimationCacheAttribute]
    [SerializeField]
    private string m_OneStepNoHoldingGunAdd;
    [AnimationCacheAttribute]
    [SerializeField]
    private string m_TwoHandedGunAdd;

    [Header("Fixed Distance")]
    [SerializeField]
    private SixWayClipSet m_OneStepSet;
    [SerializeField]
    private SixWayClipSet m_TwoStepSet;
    [SerializeField]
    private SixWayClipSet m_ThreeStepSet;
    [SerializeField]
    private SixWayClipSet m_FourStepSet;

    /// <summary>
    /// Distance 1 uses the one-step clip for that direction unless it is the string "None"; every
    /// other distance, including 2 to 4, uses the default set. For example, distance 1, Rear, with
    /// a one-step rear of "None" gives the default rear clip. Unlike IsClipSetValid, this tests the
    /// requested direction rather than forward, and an empty one-step name is returned as is.
    /// </summary>
    public string GetClip(int dist, SixWayDirection dir)
    {
        // Check for one step stuff
        if (dist == 1 && m_OneStepSet.GetClipFromSixWay(dir) != "None")
        {
            return m_OneStepSet.GetClipFromSixWay(dir);
        }
        else
        {
            // Default is two step
            return m_DefaultMoveSet.GetClipFromSixWay(dir);
        }
    }

    /// <summary>
    /// Only the forward clip decides validity, so a three-step set with a usable forward clip but a
    /// rear of "None" is still returned for distance 3. Distances outside 1 to 4, such as 0 or 5,
    /// get the default set.
    /// </summary>
    public SixWayClipSet GetClipSetFromDistance(int dist)
    {
        if (dist == 1 && IsClipSetValid(m_OneStepSet))
        {
            return m_OneStepSet;
        }
        else if (dist == 2 && IsClipSetValid(m_TwoStepSet))
        {
            return m_TwoStepSet;
        }
        else if (dist == 3 && IsClipSetValid(m_ThreeStepSet))
        {
            return m_ThreeStepSet;
        }
        else if (dist == 4 && IsClipSetValid(m_FourStepSet))
        {
            return m_FourStepSet;
        }

        return GetDefaultClipSet();
    }

    public SixWayClipSet GetDefaultClipSet()
    {
        // Written on every call; callers can recognise the default set by this flag being true,
        // since the fixed sets are never written here.
        m_DefaultMoveSet.m_RevertToForward = true;
        return m_DefaultMoveSet;
    }

    public bool IsClipSetValid(SixWayClipSet set)
    {
        // A null set, or a forward name that is null, empty or the string "None", counts as
        // invalid.
        return set != null && !string.IsNullOrEmpty(set.m_ForwardClip) && set.m_ForwardClip != "None";
    }

    public bool GetLoopForward()
    {
        return m_LoopForward;
    }

    public bool GetDefaultOutOfDanger()
    {
        return m_PlayDefaultOutOfDanger;
    }

    public string GetLoopingTwoStep()
    {
        return m_LoopingTwoStep;
    }

    public string GetOddNumberedCap()
    {
        return m_OddNumberedCap;
    }

    public string GetNoHoldingGunAdd()
    {
        return m_NoHoldingGunAdd;
    }

    public string GetOneStepNoHoldingGunAdd()
    {
        return m_OneStepNoHoldingGunAdd;
    }

    public string GetTwoHandedGunAdd()
    {
        return m_TwoHandedGunAdd;
    }
}
