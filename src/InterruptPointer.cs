/*
 * Keeps an arrow-like UI element over a world target and turns it to point at another UI element.
 * Each LateUpdate first places it over the projected target plus a small screen offset. It then
 * rotates it toward PointingTarget and recomputes that offset along the pointing direction, so the
 * element sits slightly toward what it points at.
 */
using UnityEngine;

public class InterruptPointer : MonoBehaviour
{
    public RectTransform PointingTarget;

    public float ScreenOffsetMultiplier = 1.0f;
    private RectTransform rectTransform;

    private Transform m_Target;
    private RectTransform m_Rect;
    private Camera m_Camera;
    private RectTransform m_Container;

    private Vector2 m_ScreenOffset;


    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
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

    void LateUpdate()
    {
        // Placement uses the offset from the previous frame's targeting, because targeting runs
        // second.
        UpdatePosition();
        UpdateTargeting();
    }



    public void SetTarget(RectTransform target)
    {
        PointingTarget = target;
        // Passing null hides the pointer; any non-null target shows it.
        gameObject.SetActive(target != null);
    }

    void UpdateTargeting()
    {
        if (!PointingTarget)
        {
            return;
        }

        Vector3 dir = (PointingTarget.localPosition - rectTransform.localPosition).normalized;
        rectTransform.up = dir;

        // For example, with the target straight to the right and a multiplier of 20, the offset is
        // (20, 0) in container units.
        Vector3 to_offset = dir * ScreenOffsetMultiplier;

        m_ScreenOffset = (Vector2)to_offset;
    }

    void UpdatePosition()
    {
        if (!m_Target)
        {
            return;
        }

        Vector3 screen = m_Camera.WorldToScreenPoint(m_Target.position);
        Vector2 anchored;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Container, screen, null, out anchored);

        m_Rect.anchoredPosition = anchored + m_ScreenOffset;
    }
}
