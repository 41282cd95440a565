/*
 * Picks one attack animation asset for a rig and a target-facing angle. GetData keeps the entries
 * that pass UtilN.HasAnyFlag against the requested rig and that have an execute clip set authored
 * at exactly the rounded angle. When more than one qualifies, it drops the first entry with the
 * previous variation, then picks at random.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AttackAnimCollection : ScriptableObject
{
    public List<AttackAnimData> m_DataList = new List<AttackAnimData>();

    [Header("Debug")]
    public bool m_EnableDebug;
    public AnimVariation m_DebugForceVariation;

    public AttackAnimData GetData(RigType rig_type, float target_facing_angle, AnimVariation prev_variation = AnimVariation.Z)
    {
        List<AttackAnimData> list = new List<AttackAnimData>();
        // GetClipByAngleExact rounds the angle first, so an input of 44.6 needs an execute set
        // authored at 45.
        foreach (AttackAnimData data in m_DataList)
        {
            // Get rig types
            if (UtilN.HasAnyFlag((int)rig_type, (int)data.m_RigType)
            // Find the correct ones
            && data.GetClipByAngleExact(data.m_ExecuteClipSet, AttackAnimData.AngleType.TargetFacing, target_facing_angle) != null)
            {
                list.Add(data);
            }
        }

        if (list.Count > 0)
        {
            // Filter out last one
            if (list.Count > 1)
            {
                // Only the first candidate with the previous variation is removed, and only when
                // two or more remain, so the list never empties; with A and B where prev equals
                // A's variation, just B is left.
                var filtered = list.Where(x => prev_variation == x.m_Variation);
                if (filtered != null && filtered.Count() > 0)
                {
                    AttackAnimData data = filtered.First();
                    if (data != null)
                    {
                        list.Remove(data);
                    }
                }
            }

            // Random.Range with int bounds excludes the upper bound, so each index from 0 to
            // Count-1 is equally likely.
            int index = Random.Range(0, list.Count);
            return list[index];
        }

        return null;
    }
}
