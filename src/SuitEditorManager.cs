/*
 * Drives the suit editor. It sets each item control to locked or unlocked from the design's
 * availability list and handles purchases through the game data's coin balance. After each
 * purchase it re-checks every control against the remaining coins. CreateCollections looks up the
 * manager itself, so it does not depend on Start having run. BuySuitItem and
 * ReverifyAvailableSuitItems use the Manager field set in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SuitEditorManager : MonoBehaviour
{
    public List<SuitItemControl> ItemControlList;
    public RectTransform Container;
    public GameObject backButton;
    public GameObject buyButton;

    public MetagameManager Manager;
    
    private SuitEditorCamera camera;
    
    private void Start()
    {
        Manager = FindObjectOfType<MetagameManager>();
    }

    public void CreateCollections()
    {
        SuitAvalibilityCollection avalibility = FindObjectOfType<MetagameManager>().currentMetamapDesign.SuitItemAvalibility;
        foreach (SuitItemControl control in ItemControlList)
        {
            control.ApplySuitItem(IsSuitItemUnlocked(control.SuitItem, avalibility), this);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(Container);
    }

    public bool BuySuitItem(SuitItem query)
    {
        // Nothing changes unless SpendCoins succeeds. On success the item's power is added to the
        // loadout, and the suit items list is created first if it is missing.
        if (Manager.GameData.SpendCoins(query.Cost))
        {
            if (Manager.GameData.Loadout.SuitItems == null)
            {
                Manager.GameData.Loadout.SuitItems = new List<SuitPower>();
            }
            Manager.GameData.Loadout.SuitItems.Add(query.Power);

            ReverifyAvailableSuitItems();
            return true;
        }

        return false;
    }

    public void ReverifyAvailableSuitItems()
    {
        foreach (var control in ItemControlList)
        {
            control.VerifyAvailability(Manager.GameData.Coins);
        }
    }

    SuitItem selectedDefense, selectedAttack, selectedDexterity;
    
    /// <summary>
    /// Matches items by their object name, not by reference.
    /// </summary>
    public bool IsSuitItemUnlocked(SuitItem item, SuitAvalibilityCollection avalibility)
    {
        foreach (var i in avalibility.Items)
        {
            if (i.name == item.name) return true;
        }
        return false;
    }
    
}
