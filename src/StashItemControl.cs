/*
 * Shows one stash item's name and cost, and remembers its source index, name and cost. When
 * multiplyer is anything other than 1, the cost is shown twice, the second time in red with a plus
 * sign, for example "5 +5".
 */
using TMPro;
using UnityEngine;

public class StashItemControl : MonoBehaviour
{
	public TextMeshProUGUI Name;
	public TextMeshProUGUI Cost;
	public int Index;
	
	public string ItemName;
	public int ItemCost;

	public void SetItemData(int itemSourceIndex, string itemName, int cost, int multiplyer)
    {
    	Index = itemSourceIndex;
        ItemName = itemName;
        ItemCost = cost;
        
        Name.text = itemName;
        if (multiplyer == 1)
        {
	        Cost.text = ItemCost.ToString();
        }
        else
        {
	        Cost.text = string.Format("{0} <color=\"red\">+{0}", ItemCost);
        }
    }
}
