/*
 * Holds a tailoring collection, a row of suit item controls and a label. Clear is its only method
 * with a body: it destroys every spawned control's object and empties the list, doing nothing when
 * the list is null or empty.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class TailoringCollectionControl : MonoBehaviour
{
    public TailoringCollection collection;
    public SuitItemControl itemPrefab;
    public DataboundLabel Label;
    public RectTransform itemRow;

    public List<SuitItemControl> controls;

    private SuitEditorManager suitEditorManager;

    public void ApplyCollection(TailoringCollection tailoringCollection, SuitEditorManager manager)
    {
        
    }

    public void ApplySelection(SuitItem selectedSuitItem)
    {
        
    }

    private void OnSuitItemClick(int suitItemIndex)
    {
        
    }

    private void OnMouseEnter(int suitItemIndex)
    {
        
    }

    private void OnMouseExit(int suitItemIndex)
    {
        
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, but clearing the list drops the references at
    /// once.
    /// </summary>
    public void Clear()
    {
        if (controls != null && controls.Count > 0)
        {
            foreach (SuitItemControl old in controls)
            {
                Destroy(old.gameObject);
            }
            controls.Clear();
        }
    }
}
