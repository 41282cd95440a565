/*
 * Maps cutscene scenes to lengths in seconds. The lookup returns the length of the first record
 * whose scene is valid and whose string form equals the given name, or 0 when none does.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "GameData/Data Collections/CutScene Collection", order = 300)]
public class CutsceneCollection : ScriptableObject
{
    public List<CutsceneRecord> CutsceneRecords;

    public float GetCutsceneLenthByName(string name)
    {
        foreach (var item in CutsceneRecords)
        {
            if (item.Cutscene.IsSceenValid() && (string)item.Cutscene == name)
            {
                return item.LengthInSeconds;
            }
        }
        return 0;
    }
}

[Serializable]
public class CutsceneRecord
{
    public SceneField Cutscene;
    public float LengthInSeconds;
}
