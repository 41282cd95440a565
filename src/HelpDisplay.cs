/*
 * Shows or hides the help panel, pausing the timeline and showing the pause overlay while it is
 * open.
 */
using UnityEngine;

public class HelpDisplay : MonoBehaviour
{
    public RectTransform Container;
    public bool IsShowing;

    void Awake()
    {
        Container.gameObject.SetActive(false);
    }

    public void ShowHelpDisplay()
    {
        TimelineHandler.Instance.MenuSetPause(true);

        Container.gameObject.SetActive(true);
        IsShowing = true;
        UIManager.GetShellComponent("PauseOverlay").Show();
    }

    public void HideHelpDisplay()
    {
        TimelineHandler.Instance.MenuSetPause(false);

        Container.gameObject.SetActive(false);
        IsShowing = false;
        UIManager.GetShellComponent("PauseOverlay").Hide();
    }
}
