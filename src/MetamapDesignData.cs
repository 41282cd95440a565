/*
 * Asset that defines one metamap level: its map art, its node and link lists, its default node
 * modifications, its cutscenes, stash and health items, and its suit item availability. It also
 * holds the starting coins and loadout, tutorial flags, replay audio events and par stat targets.
 * Nodes and links can be added through AddNode and AddLink, which bump Version. Other code reads
 * the nodes by index, so the position of each entry in Nodes matters.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "MetaMapDesign", menuName = "GameData/MetaMap Level Design", order = 2)]
public class MetamapDesignData : ScriptableObject
{
    public string Name;
    public string Description;
    public string LocalizedName;
    public string LocalizedDescription;
    public Sprite MapImage;
    public Sprite CompletionImage;
    public List<NodeDesignData> Nodes;
    public List<NodeLinkDesignData> Links;
    public bool hasPlanningPhase = true;

    /// <summary>
    /// Every node starts from this list. A node that opts out of the defaults gets disabled copies
    /// of these entries instead.
    /// </summary>
    public List<NodeModification> DefualtModifications;
    public SceneField OpeningCutscene;
    public SceneField ClosingCutscene;

    public List<Data.ItemCollection> StashItems;
    public List<Data.HealthItem> HealthItems;
    public SuitAvalibilityCollection SuitItemAvalibility;

    /// <summary>
    /// Index into Nodes.
    /// </summary>
    public int PlayerSpawnNodeIndex;

    public int Coins;

    public DefaultLoadout StartingLoadout;

    public bool GoToMainMenuOnComplete;

    public GameObject MusicPrefab;

    public bool ShowMapTutorial;
    public bool ShowPlanningTutorial;
    public AK.Wwise.Event ReplayStartEvent;
    public AK.Wwise.Event ReplayOutroEvent;
    public float ReplayFullOutroDuration;
    public AK.Wwise.Event ReplayShortOutroEvent;

    [HideInInspector]
    public int Version;

    #region access methods

    public void AddNode(NodeDesignData newNode)
    {
        Nodes.Add(newNode);
        ++Version;
    }

    public void AddLink(NodeLinkDesignData link)
    {
        Links.Add(link);
        ++Version;
    }

    #endregion

    #region stats target

    public float ParTime;
    public int ParBandage;
    public float ParAccuracy;
    public int ParWeapons;
    public LevelStatTarget m_LevelStatTarget;

    [System.Serializable]
    public class LevelStatTarget
    {
        [SerializeField] public int m_Kills = 1;
        [SerializeField] public int m_DamageTaken = 0;
        [SerializeField] public int m_WeaponsUsed = 0;
    }

    [System.Serializable]
    public class LevelStatNodeTarget
    {
        [SerializeField] public int m_TimeSecondsBest = 0;
        [SerializeField] public int m_RealtimeSecondsBest = 0;
        [SerializeField] public int m_TimeSecondsWorst = 1;
        [SerializeField] public int m_RealtimeSecondsWorst = 1;
    }

    #endregion
}

/// <summary>
/// Weapon and painkiller count a level starts with, set per design in StartingLoadout.
/// </summary>
[System.Serializable]
public class DefaultLoadout
{
    public WeaponData DefaultWeapon;
    public int InitialPainmedCount;
}
