/*
 * Shows a tooltip line with a "- " bullet prefix.
 */
using TMPro;
using UnityEngine;

public class TooltipEntry : MonoBehaviour
{
    public TextMeshProUGUI text;

    public void SetTooltip(string tooltip)
    {
        text.text = "- " + tooltip;
    }
}
