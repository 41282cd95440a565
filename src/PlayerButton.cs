/*
 * A UI button that can be parented over a world target, 1.7 world units above it, and that cancels
 * the player's current action when clicked in CancelAction mode. It moves only when other code
 * calls UpdatePosition, since its own update hooks leave it in place.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;


// Extends the HoverButton because buttons seem to require a canvas and/or event manager
public class PlayerButton : HoverButton
{
    [Header("Player Button")]
    [SerializeField]
	private RectTransform m_Rect;
	


    [SerializeField]
    private Mode m_Mode;

    private Transform m_Target;
    private Camera m_Camera;
    private RectTransform m_Container;

    public enum Mode
    {
        CancelAction,
    }

    /// <summary>
    /// Falls back to the object's own RectTransform when none was assigned in the inspector.
    /// InitializeOnLocation relies on m_Rect, so it must come after this or with m_Rect assigned.
    /// </summary>
    void Start()
    {
        if (!m_Rect)
        {
            m_Rect = GetComponent<RectTransform>();
        }



    }

    void Update()
    {

    }


    void LateUpdate()
    {


    }

    public void OnClick()
    {
        if(m_Mode == Mode.CancelAction)
        {
            PlayerActor.Instance.CancelAction();
        }
    }

    public void InitializeOnLocation(Transform target, Camera camera, RectTransform container)
    {
        m_Target = target;
        m_Camera = camera;
        m_Container = container;
        // Keeps local values when reparenting, so the prefab's size and anchors stay as authored.
        m_Rect.SetParent(m_Container, false);
    }

    public void UpdatePosition()
    {

        if (m_Target)
        {
            Vector3 screen = m_Camera.WorldToScreenPoint(m_Target.position + new Vector3(0, 1.7f, 0));
            Vector2 anchored;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Container, screen, null, out anchored);

            m_Rect.anchoredPosition = anchored;
        }
    }

    public void Destroy()
    {
        // Destroys the GameObject of m_Rect, which is this button's own object unless another
        // RectTransform was assigned.
        Destroy(m_Rect.gameObject);
    }

}
