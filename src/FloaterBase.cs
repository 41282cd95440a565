/*
 * Places a UI element over a world-space target. Initialize parents it under a container and
 * stores the camera. Each LateUpdate the target position plus m_WorldOffset is projected to the
 * screen, m_ScreenOffset is added in pixels, and the result becomes the element's anchored
 * position in the container. Subclasses animate the two offsets.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FloaterBase : MonoBehaviour
{
    protected Transform m_Target;

    protected RectTransform m_Rect;
    protected Camera m_Camera;
    protected RectTransform m_Container;

    protected Vector3 m_WorldOffset;
    protected Vector3 m_ScreenOffset;


    void LateUpdate()
    {
        UpdatePosition();
    }


    public void Initialize(Transform target, Camera camera, RectTransform container)
    {

        m_Rect = GetComponent<RectTransform>();
        m_Target = target;
        m_Camera = camera;
        m_Container = container;
        transform.SetParent(m_Container, false);


        UpdatePosition();
    }

    public void UpdatePosition()
    {
        // With no target set, the element stays where it last was.
        if (!m_Target)
        {
            return;
        }

        Vector3 screen = m_Camera.WorldToScreenPoint(m_Target.position + m_WorldOffset);
        screen = screen + m_ScreenOffset;
        Vector2 anchored;
        // The null camera is what Unity expects for a Screen Space - Overlay canvas.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Container, screen, null, out anchored);

        m_Rect.anchoredPosition = anchored;
    }
}
