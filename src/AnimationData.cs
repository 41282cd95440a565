/*
 * Resolves animation clips from a serialized list of named cache entries by linear scan. A name
 * lookup takes the first entry with that name and swaps in a rig-specific override clip when one
 * is set. A reverse lookup maps a base or override clip back to its entry's name, and a third
 * method returns the entry itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationData : ScriptableObject
{
    /// <summary>
    /// List order decides lookups: the first entry with a given name or clip wins, and later
    /// duplicates are never reached.
    /// </summary>
    [SerializeField]
    public List<AnimationCache> m_AnimationCaches = new List<AnimationCache>();

    public AnimationClip GetClipByName(string name, RigType rig_type)
    {
        // Convenience overload for callers that only need the clip and discard the override flag.
        bool ignore;
        return GetClipByName(name, rig_type, out ignore);
    }

    public AnimationClip GetClipByName(string name, RigType rig_type, out bool is_override)
    {
        // Set before the loop so every null return, found or not, reports false.
        is_override = false;
        for (int i = 0; i < m_AnimationCaches.Count; i++)
        {
            AnimationCache cache = m_AnimationCaches[i];
            if (cache.m_Name == name)
            {
                // A matching entry ends the search. If its base clip is null, the method returns
                // null even when an override for the rig is set, and later entries with the same
                // name are not checked.
                if (cache.m_Clip == null)
                {
                    Debug.LogError("Animation clip under title " + name + " is null.");
                    return null;
                }

                // The rig is compared with ==, so only Male, Female and LargeMale can pick an
                // override. Any other rig, or an unset override, falls through to the base clip
                // with is_override false; for example, Female with no female override returns
                // m_Clip.
                if (rig_type == RigType.Male && cache.m_MaleOverride != null)
                {
                    is_override = true;
                    return cache.m_MaleOverride;
                }
                else if (rig_type == RigType.Female && cache.m_FemaleOverride != null)
                {
                    is_override = true;
                    return cache.m_FemaleOverride;
                }
                else if (rig_type == RigType.LargeMale && cache.m_HeavyOverride != null)
                {
                    is_override = true;
                    return cache.m_HeavyOverride;
                }
                else
                {
                    return cache.m_Clip;
                }
            }
        }

        Debug.Log("Animation clip not found from supplied name: " + name);
        return null;
    }

    public string GetNameByClip(AnimationClip clip, out bool is_override)
    {
        is_override = false;
        for (int i = 0; i < m_AnimationCaches.Count; i++)
        {
            AnimationCache cache = m_AnimationCaches[i];
            // Within one entry the base clip is tested before the three overrides, so a clip
            // stored as both base and override reports is_override false.
            if (cache.m_Clip == clip)
            {
                return cache.m_Name;
            }
            // Include overriden clips
            else if (cache.m_MaleOverride == clip || cache.m_FemaleOverride == clip || cache.m_HeavyOverride == clip)
            {
                is_override = true;
                return cache.m_Name;
            }
        }

        Debug.Log("Animation clip not found from supplied name: " + name);
        return null;
    }

    public AnimationCache GetCacheByName(string name)
    {
        for (int i = 0; i < m_AnimationCaches.Count; i++)
        {
            AnimationCache cache = m_AnimationCaches[i];
            if (cache.m_Name == name)
                return cache;
        }

        Debug.LogError("Animation clip not found from supplied name: " + name);
        // On a miss an error is logged and a newly constructed AnimationCache is returned instead
        // of null, so callers cannot detect a miss by checking for null.
        return new AnimationCache();
    }
}
