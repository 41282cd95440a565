/*
 * Holds an editor-made list of metamap designs and looks them up by name or by index. The name
 * lookups return the first match.
 */
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu(menuName = "GameData/Data Collections/Metamap Collection", order = 300)]
public class MetamapCollection : ScriptableObject
{
    public List<MetamapDesignData> Maps;

    public MetamapDesignData GetMapByName(string mapname)
    {
        foreach (MetamapDesignData data in Maps)
        {
            if (data.Name == mapname)
            {
                return data;
            }
        }
        return null;
    }
    /// <summary>
    /// Only the upper bound is checked, so a negative index throws instead of returning null.
    /// </summary>
    public MetamapDesignData GetMapByIndex(int metamapIndex)
    {
        if (metamapIndex < Maps.Count)
        {
            return Maps[metamapIndex];
        }
        return null;
    }
    /// <summary>
    /// Returns -1 when no name matches, in contrast to the null returned by the other lookups.
    /// </summary>
    public int GetMetamapIndexByName(string mapname)
    {
        for (int i = 0; i < Maps.Count; i++)
        {
            if (Maps[i].Name == mapname)
            {
                return i;
            }
        }
        return -1;
    }
}
