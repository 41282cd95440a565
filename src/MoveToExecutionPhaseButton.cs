/*
 * Finds the scene's MetagameManager on click and starts its execution phase.
 */
using UnityEngine;

public class MoveToExecutionPhaseButton : MonoBehaviour
{
    public void OnClick()
    {
        FindObjectOfType<MetagameManager>().StartExecutePhase();
    }
}
