/*
 * Fills the tooltip's name and description from a suit item. It briefly activates the object so
 * the layout can rebuild at the new text size, then leaves it hidden. Adjustments is replaced with
 * a new empty list on each call.
 */
using Boo.Lang;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SuitEditorTooltip : MonoBehaviour
{
    public TextMeshProUGUI NodeName;
    public TextMeshProUGUI Description;
    public VerticalLayoutGroup layout;
    public TooltipEntry entryPrefab;

    public List<TooltipEntry> Adjustments;
    
    public void Apply(SuitItem SuitItem)
    {
        NodeName.text = SuitItem.ItemName;
        Description.text = SuitItem.ItemDescription;

        gameObject.SetActive(true);
        LayoutRebuilder.ForceRebuildLayoutImmediate(layout.GetComponent<RectTransform>());
        gameObject.SetActive(false);
        
        Adjustments = new List<TooltipEntry>();
    }
}
