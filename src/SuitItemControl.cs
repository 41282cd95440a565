/*
 * UI for one purchasable suit item. ApplySuitItem resets the control and shows or hides its parts
 * according to whether the item is unlocked. OnClick buys the item once through the editor
 * manager, then dims and disables the control. VerifyAvailability can only turn a button off, and
 * it leaves it off: a locked or unaffordable item stays non-interactable until ApplySuitItem runs
 * again.
 */
using Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SuitItemControl : MonoBehaviour
{
    public SuitItem SuitItem;
    public TextMeshProUGUI Title;
    public TextMeshProUGUI Description;
    public TextMeshProUGUI Cost;
    public Image SuitIcon;
    public Image Selection;
    public Image CoinIcon;
    public Image Lock;
    public Image DisabledCover;

    private bool Purchased;
    private SuitEditorManager Manager;
    /// <summary>
    /// Clears the purchased state and restores full alpha, so calling this again makes the control
    /// ready to buy again.
    /// </summary>
    public void ApplySuitItem(bool unlocked, SuitEditorManager man)
    {
        var canvas = GetComponent<CanvasGroup>();
        canvas.alpha = 1;
        Purchased = false;
        Manager = man;
        Lock.enabled = !unlocked;
        DisabledCover.enabled = !unlocked;

        GetComponent<Button>().interactable = unlocked;

        Description.enabled = unlocked;
        Cost.enabled = unlocked;
        CoinIcon.enabled = unlocked;
        SuitIcon.enabled = unlocked;
        
        Description.text = SuitItem.ItemDescription.LocalizedValue;
        Cost.text = SuitItem.Cost.ToString();
        Selection.enabled = false;

        SuitIcon.sprite = SuitItem.Icon;
        
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
    }

    public void OnClick()
    {
        if (Purchased) return;

        // After a successful purchase, the renderer closes any open node context menu.
        if (Manager.BuySuitItem(SuitItem))
        {
            Selection.enabled = true;
            Purchased = true;
            GetComponent<Button>().interactable = false;
            GetComponent<CanvasGroup>().alpha = 0.25f;
            Manager.Manager.Renderer.SuitItemClicked();
        }
    }

    public void VerifyAvailability(int avail_coins)
    {
        if (Purchased) return;
        
        // Only an interactable button is re-checked. Example: cost 5 and 3 coins disables and dims
        // it, and a later balance of 10 does not turn it back on.
        if (GetComponent<Button>().interactable)
        {
            GetComponent<Button>().interactable = avail_coins >= SuitItem.Cost;
        }

        if (!GetComponent<Button>().interactable)
        {
            GetComponent<CanvasGroup>().alpha = 0.25f;
        }
    }

    public void Select(bool isSelected)
    {
        
    }
}
