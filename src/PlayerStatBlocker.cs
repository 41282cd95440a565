/*
 * Tells the player actor when the pointer enters or leaves this UI area, so world input can be
 * ignored while over it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayerStatBlocker : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        PlayerActor.Instance.SetPointerOverInterface(true);
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        PlayerActor.Instance.SetPointerOverInterface(false);
    }
}
