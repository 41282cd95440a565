/*
 * Finds the scene's MetagameManager on click and opens the suit editor.
 */
using UnityEngine;

public class OpenSuitEditorButton : MonoBehaviour
{
    public void OnClick()
    {
        FindObjectOfType<MetagameManager>().OpenSuitEditor();
    }
}
