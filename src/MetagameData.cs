/*
 * Holds the serializable save state for the metagame: per-location rankings, the player's loadout
 * and suit, and the state of one map run (nodes, coins, path taken, level stats and per-node
 * stashes). Suits and stashes store names or indices rather than asset references. They are turned
 * back into assets by searching the scene for a MetagameManager and reading its collections and
 * current metamap design. MetagameData.SetupNewMap resets a run from a MetamapDesignData. It must
 * build the path lists before it computes the reachable nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class GeneralSaveData
{
    public List<LocationRankingCollection> SavedLocationRankings;
    public List<string> m_SeenTutorials;
    public int MaxMapIndex;

    /// <summary>
    /// Finds the collection whose Location equals the query, creating the outer list when it is
    /// null and a missing inner Rankings list on the match. When no collection matches, it adds a
    /// new empty collection and returns it, so every new query adds an entry that is saved.
    /// </summary>
    public LocationRankingCollection GetLocationRankingCollection(string query)
    {
        if (SavedLocationRankings == null)
        {
            SavedLocationRankings = new List<LocationRankingCollection>();
        }

        foreach (LocationRankingCollection collection in SavedLocationRankings)
        {
            if (collection.Location == query)
            {
                if (collection.Rankings == null)
                {
                    collection.Rankings = new List<MapCompleteScreen.Ranking>();
                }
                return collection;
            }
        }

        LocationRankingCollection newCollection = new LocationRankingCollection();
        newCollection.Location = query;
        newCollection.Rankings = new List<MapCompleteScreen.Ranking>();
        SavedLocationRankings.Add(newCollection);
        return newCollection;
    }
}

[Serializable]
public class LocationRankingCollection
{
    public string Location;
    public List<MapCompleteScreen.Ranking> Rankings = new List<MapCompleteScreen.Ranking>();
}

[Serializable]
public class PlayerLoadoutData
{
    public int HealthResources;
    /// <summary>
    /// Weapon, Suit and SuitItems are left null by ApplyDefaultLoadout unless it sets them, so
    /// readers must handle null.
    /// </summary>
    public PersistentWeapon Weapon;
    public Suit Suit;
    public List<SuitPower> SuitItems;
    /// <summary>
    /// Health and focus start at 10 for a loadout built with new; serialized data can carry other
    /// values.
    /// </summary>
    public int CurrentHealth = 10;
    public int CurrentFocus = 10;
}

[Serializable]
public class PersistentWeapon
{
    public string WeaponID;
    public int Clips;
    public int Ammo;

    public PersistentWeapon(string weaponId, int clips, int ammo)
    {
        WeaponID = weaponId;
        Clips = clips;
        Ammo = ammo;
    }
}

[Serializable]
public class Suit
{
    public string Defense;
    public string Attack;
    public string Dexterity;

    /// <summary>
    /// Stores only the asset names, and a null slot keeps its name null. The Get methods below turn
    /// the names back into assets.
    /// </summary>
    public Suit(SuitItem defense, SuitItem attack, SuitItem dex)
    {
        if (defense != null)
        {
            Defense = defense.name;
        }
        if (attack != null)
        {
            Attack = attack.name;
        }
        if (dex != null)
        {
            Dexterity = dex.name;
        }
    }

    /// <summary>
    /// Searches the scene for a MetagameManager on each call and returns the first defense item
    /// whose name equals Defense. It returns null when no name matches. The attack and dexterity
    /// getters below follow the same pattern with their own collections.
    /// </summary>
    public SuitItem GetDefenseSuitItem()
    {
        foreach (SuitItem item in UnityEngine.Object.FindObjectOfType<MetagameManager>().DefenseCollection.Items)
        {
            if (item.name == Defense)
            {
                return item;
            }
        }
        return null;
    }

    public SuitItem GetAttackSuitItem()
    {
        foreach (SuitItem item in UnityEngine.Object.FindObjectOfType<MetagameManager>().AttackCollection.Items)
        {
            if (item.name == Attack)
            {
                return item;
            }
        }
        return null;
    }

    public SuitItem GetDexteritySuitItem()
    {
        foreach (SuitItem item in UnityEngine.Object.FindObjectOfType<MetagameManager>().DexterityCollection.Items)
        {
            if (item.name == Dexterity)
            {
                return item;
            }
        }
        return null;
    }
}

[Serializable]
public class MetagameData
{
    public string MapName;
    public int Coins;
    public int SpentCoins;
    public int CurrentNodeIndex;
    public List<int> PreviousNodes;
    public List<int> PossibleNextNodes;
    public LevelStats CompiledLevelStats;
    public LevelStats CurrentLevelStats;
    public PlayerLoadoutData Loadout;
    public List<NodeData> Nodes;
    public MetagamePhase Phase;
    public List<bool[]> RankingsUnlockedList;
    public bool DisableAllTutorials;
    public GameDifficulty Difficulty;

    /// <summary>
    /// Returns null when there are no nodes. Otherwise it indexes Nodes by CurrentNodeIndex with no
    /// range check, so an index outside 0 to Count-1 throws ArgumentOutOfRangeException.
    /// </summary>
    public NodeData CurrentNode
    {
        get
        {
            if (Nodes == null || Nodes.Count == 0)
            {
                return null;
            }
            return Nodes[CurrentNodeIndex];
        }
    }

    public MetagameData(MetamapDesignData mapDesign)
    {
        SetupNewMap(mapDesign);
        // The loadout stays null until ApplyDefaultLoadout gives it a value.
        Loadout = null;
    }

    /// <summary>
    /// The lists must exist before FindAllPossibleNextNodes runs, because that method clears one
    /// and reads the other. With PreviousNodes just emptied, the spawn node becomes the only
    /// possible next node. Coins reset to the map's value. Loadout, Difficulty and the ranking data
    /// are left untouched.
    /// </summary>
    public void SetupNewMap(MetamapDesignData mapDesign)
    {
        MapName = mapDesign.Name;
        PreviousNodes = new List<int>();
        PossibleNextNodes = new List<int>();
        CurrentNodeIndex = mapDesign.PlayerSpawnNodeIndex;
        FindAllPossibleNextNodes(mapDesign);
        SetupNodes(mapDesign);
        Coins = mapDesign.Coins;
        SpentCoins = 0;
        Phase = MetagamePhase.PlanningPhase;
        CompiledLevelStats = null;
    }

    /// <summary>
    /// Creates one empty NodeData per design node, so Nodes[i] holds the runtime stash for design
    /// node i.
    /// </summary>
    public void SetupNodes(MetamapDesignData mapDesign)
    {
        Nodes = new List<NodeData>(mapDesign.Nodes.Count);
        for (int i = 0; i < mapDesign.Nodes.Count; i++)
        {
            Nodes.Add(new NodeData());
        }
    }

    /// <summary>
    /// Before any move, the only choice is the current node. After that, links are treated as
    /// one-way: only links leaving the current node count, and targets already visited are skipped.
    /// Example: current 2, previous [0, 1], links 2→1, 2→3, 1→4 gives [3]. Duplicate links add
    /// duplicate entries.
    /// </summary>
    public void FindAllPossibleNextNodes(MetamapDesignData mapDesign)
    {
        PossibleNextNodes.Clear();
        if (PreviousNodes.Count == 0)
        {
            PossibleNextNodes.Add(CurrentNodeIndex);
            return;
        }

        foreach (NodeLinkDesignData link in mapDesign.Links)
        {
            if (link.fromIndex == CurrentNodeIndex && !PreviousNodes.Contains(link.toIndex))
            {
                PossibleNextNodes.Add(link.toIndex);
            }
        }
    }

    /// <summary>
    /// A cost equal to Coins is affordable. For example, Coins 5 and cost 5 returns true.
    /// </summary>
    public bool CanAfford(int cost)
    {
        return cost <= Coins;
    }

    /// <summary>
    /// When the player cannot pay, it returns false and changes nothing. Otherwise the cost moves
    /// from Coins to SpentCoins. For example, Coins 10 and cost 4 gives Coins 6 and SpentCoins 4.
    /// </summary>
    public bool SpendCoins(int cost)
    {
        if (cost > Coins)
        {
            return false;
        }
        Coins -= cost;
        SpentCoins += cost;
        return true;
    }

    /// <summary>
    /// Replaces Loadout only when a weapon is set and the painkiller count is nonzero. In every
    /// other case the previous Loadout, possibly null, stays. The weapon keeps its prefab name, its
    /// starting clips, and a full clip's worth of ammo.
    /// </summary>
    public void ApplyDefaultLoadout(DefaultLoadout startingLoadout)
    {
        if (startingLoadout != null && startingLoadout.DefaultWeapon != null && startingLoadout.InitialPainmedCount != 0)
        {
            Loadout = new PlayerLoadoutData();
            Loadout.HealthResources = startingLoadout.InitialPainmedCount;
            if (startingLoadout.DefaultWeapon != null)
            {
                Loadout.Weapon = new PersistentWeapon(startingLoadout.DefaultWeapon.name, startingLoadout.DefaultWeapon.m_StartingClips, startingLoadout.DefaultWeapon.m_ShotsPerClip);
            }
        }
    }

    /// <summary>
    /// Creates whichever stats object is null, then adds the current level's stats into the running
    /// total. CurrentLevelStats is not reset here, so calling this twice for one level counts that
    /// level twice.
    /// </summary>
    public void CombineLevelStats()
    {
        if (CompiledLevelStats == null)
        {
            CompiledLevelStats = new LevelStats();
        }
        if (CurrentLevelStats == null)
        {
            CurrentLevelStats = new LevelStats();
        }
        CompiledLevelStats.AddLevelStats(CurrentLevelStats);
    }

    /// <summary>
    /// Same null handling as CombineLevelStats, but a failed level adds only through
    /// AddRealtimeSeconds, not the full AddLevelStats.
    /// </summary>
    public void CombineFailedLevelStats()
    {
        if (CompiledLevelStats == null)
        {
            CompiledLevelStats = new LevelStats();
        }
        if (CurrentLevelStats == null)
        {
            CurrentLevelStats = new LevelStats();
        }
        CompiledLevelStats.AddRealtimeSeconds(CurrentLevelStats);
    }

    /// <summary>
    /// Pads the list with new five-slot arrays up to the requested index and returns the stored
    /// array, so writes to it are kept. For example, index 2 on an empty list adds three arrays and
    /// returns the third. A negative index throws.
    /// </summary>
    public bool[] GetRankingUnlockedList(int _map_index)
    {
        if (RankingsUnlockedList == null)
        {
            RankingsUnlockedList = new List<bool[]>();
        }

        while (RankingsUnlockedList.Count <= _map_index)
        {
            RankingsUnlockedList.Add(new bool[5]);
        }

        return RankingsUnlockedList[_map_index];
    }
}

[Serializable]
public class NodeData
{
    public List<StashedVariable> Variables;
    public List<StashedItem> Items;
    public List<StashedHealthItem> HealthItems;
    public List<StashedIntel> Intel;

    public NodeData()
    {
        Variables = new List<StashedVariable>();
        Items = new List<StashedItem>();
        HealthItems = new List<StashedHealthItem>();
        Intel = new List<StashedIntel>();
    }

    /// <summary>
    /// Returns null rather than an empty list when there are no items or no MetagameManager is in
    /// the scene. Each stash entry becomes one WeaponData, found by collection index then item
    /// index in the current design's StashItems. ItemCount is not read, so a count above one still
    /// yields a single entry.
    /// </summary>
    public List<WeaponData> GetStashedWeapons()
    {
        if (Items == null)
        {
            return null;
        }
        if (Items.Count == 0)
        {
            return null;
        }

        MetagameManager manager = UnityEngine.Object.FindObjectOfType<MetagameManager>();
        if (manager == null)
        {
            return null;
        }

        List<WeaponData> weapons = new List<WeaponData>();
        foreach (StashedItem item in Items)
        {
            Data.ItemCollection collection = manager.currentMetamapDesign.StashItems[item.ItemCollectionIndex];
            weapons.Add(collection.Items[item.ItemIndex]);
        }
        return weapons;
    }

    /// <summary>
    /// Returns the count of the first stashed health item whose design entry is named "Bandages",
    /// or 0 when there is none. The other health items are ignored.
    /// </summary>
    public int GetStashedPainkillerCount()
    {
        if (HealthItems == null)
        {
            return 0;
        }
        if (HealthItems.Count == 0)
        {
            return 0;
        }

        MetagameManager manager = UnityEngine.Object.FindObjectOfType<MetagameManager>();
        if (manager == null)
        {
            return 0;
        }

        foreach (StashedHealthItem healthItem in HealthItems)
        {
            if (manager.currentMetamapDesign.HealthItems[healthItem.HealthItemIndex].ItemName == "Bandages")
            {
                return healthItem.ItemCount;
            }
        }
        return 0;
    }
}

[Serializable]
public class StashedVariable
{
    public int VariableIndex;
    public int VariableValue;

    public int ValueAsInt()
    {
        return VariableValue;
    }

    public bool ValueAsBool()
    {
        // Any nonzero value, negative included, reads as true.
        return VariableValue != 0;
    }
}

[Serializable]
public class StashedItem
{
    public int ItemCollectionIndex;
    public int ItemIndex;
    public int ItemCount;
}

[Serializable]
public class StashedHealthItem
{
    public int HealthItemIndex;
    public int ItemCount;
}

[Serializable]
public class StashedIntel
{
    public int IntelType;
    public int AmmountStashed;
}

public class StashItem
{
    public string Name;
    public int BaseCost;
    public int sourceIndex;

    public StashItem(WeaponData weapon, int index)
    {
        Name = weapon.m_DisplayName;
        // A base cost of 0 is treated as unset and becomes 5. For example, m_baseCost 0 gives
        // BaseCost 5, and 12 stays 12.
        BaseCost = weapon.m_baseCost == 0 ? 5 : weapon.m_baseCost;
        sourceIndex = index;
    }
}

public class SuitUnlockManager : Singleton<SuitUnlockManager>
{
    /// <summary>
    /// An item counts as unlocked when any entry in the availability collection has the same name.
    /// It compares names, not object identity.
    /// </summary>
    public bool IsUnlocked(SuitItem item, SuitAvalibilityCollection avalibility)
    {
        foreach (var suitItem in avalibility.Items)
        {
            if (suitItem.name == item.name)
            {
                return true;
            }
        }

        return false;
    }
}
