/*
 * Fades a canvas group in or out and fills two data-bound labels with a suit item's name and
 * description. Show and Hide only set a flag, and Update moves the alpha toward that target over
 * animationTime seconds.
 */
using TMPro;
using UnityEngine;

public class DescriptionWindow : MonoBehaviour
{
    public DataboundLabel Name;
    public DataboundLabel Description;
    public CanvasGroup group;
    /// <summary>
    /// Seconds of fade progress. Alpha is this divided by animationTime, clamped to 0..1.
    /// </summary>
    public float timer;
    public float animationTime = 0.3f;
    public bool showHide = false;


    /// <summary>
    /// With instant set, the alpha drops to 0 at once. Otherwise Update fades it out from the
    /// current timer value.
    /// </summary>
    public void Hide(bool instant = false)
    {
        if (instant)
        {
            group.alpha = 0;
        }
        showHide = false;
    }

    public void Show()
    {
        showHide = true;
    }
    
    public void ApplySuitItem(SuitItem item)
    {
        Name.Text = item.ItemName;
        Description.Text = item.ItemDescription;
        Name.Apply();
        Description.Apply();
    }

    private void Update()
    {
        // Example: with animationTime 0.3, after 0.15 s of showing, timer is 0.15 and alpha is
        // 0.5. Once alpha reaches 1, timer stops growing.
        if (showHide && group.alpha < 1)
        {
            timer += Time.deltaTime;
            group.alpha = Mathf.Clamp(timer / animationTime, 0, 1);
        }
        else if (!showHide && group.alpha > 0)
        {
            timer -= Time.deltaTime;
            group.alpha = Mathf.Clamp(timer / animationTime, 0, 1);
        }
        
    }
}
