/*
 * Pins a UI marker to a world target by converting the target's position to viewport coordinates
 * each late update and anchoring its rect there. When the target leaves a margin near the screen
 * edges, the marker is clamped to the edge and swapped to an offscreen view. Back on screen, the
 * root returns and the disabled and description parts reflect the exit state. Initialize must run
 * first to set target, camera and container.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LevelExitFloater : MonoBehaviour
{
    //  Exposed Variables
    [SerializeField]
    private RectTransform m_Leader = null;

    [SerializeField]
    private GameObject m_OffscreenContainer = null;
    public GameObject m_DisabledContainer;
    public GameObject m_DisabledDescriptionContainer;
    public GameObject m_Root;

    //  Local Variables

    protected Transform m_Target = null;
    protected RectTransform m_Rect = null;
    protected Camera m_Camera = null;
    protected RectTransform m_Container = null;

    protected Vector3 m_Offset = new Vector3(0f, 1.5f, 0f);
    protected Vector3 m_WorldOffset = new Vector3();
    protected Vector3 m_ScreenOffset = new Vector3();

    private bool m_ExitEnabled = false;
    private bool m_ShowDescription = false;
    private bool m_PreviousOffscreen = false;

    private float ratio;

    //  Unity Functions

    public void Initialize(Transform target, Camera camera, RectTransform container)
    {
        m_Rect = GetComponent<RectTransform>();

        m_Target = target;
        m_Camera = camera;
        m_Container = container;
        transform.SetParent(m_Container, false);

        // A whole-number ratio (1 on a widescreen display), used below to divide the vertical clamp range.
        ratio = Screen.width / Screen.height;
    }

    private void Start()
    {
        m_DisabledDescriptionContainer.SetActive(false);
    }

    //  Custom Functions

    public void SetVerticalOffset(Vector3 offset)
    {
        m_Offset = offset;
    }

    private void LateUpdate()
    {
        if (!m_Target) return;

        bool isOffScreen = false;

        // Disable if not on screen
        Vector2 anchorValue = m_Camera.WorldToViewportPoint(m_Target.position + new Vector3(0f, 0f, 0f));
        // Margins keep the marker 1.5% inside each edge; for example, a viewport x of 1.2 is
        // clamped to 0.985 and flags the target as offscreen.
        Vector2 minmax = new Vector2(0.015f, 0.985f);
        // The vertical bounds are the same margins divided by ratio, so with a ratio of 1 they
        // match the horizontal ones.
        Vector2 offset = minmax/ratio;

        if (anchorValue.x > minmax.y) {
            isOffScreen = true;
            anchorValue.x = minmax.y;
        }

        if (anchorValue.x < minmax.x) {
            isOffScreen = true;
            anchorValue.x = minmax.x;
        }

        if (anchorValue.y > offset.y) {
            isOffScreen = true;
            anchorValue.y = offset.y;
        }

        if (anchorValue.y < offset.x)
        {
            isOffScreen = true;
            anchorValue.y = offset.x;
        }

        if (isOffScreen) {
            // Containers change only on the frame the offscreen state flips, not every frame.
            if (!m_PreviousOffscreen) {
                m_OffscreenContainer.SetActive(true);
                m_DisabledContainer.SetActive(false);
                m_DisabledDescriptionContainer.SetActive(false);
                m_Root.SetActive(false);
            }
        }
        else {
            if (m_PreviousOffscreen) {
                m_OffscreenContainer.SetActive(false);
                m_DisabledContainer.SetActive(!m_ExitEnabled);
                m_DisabledDescriptionContainer.SetActive(m_ShowDescription);
                m_Root.SetActive(true);
            }
        }

        // Apply

        m_Rect.anchorMin = anchorValue;
        m_Rect.anchorMax = anchorValue;
        m_PreviousOffscreen = isOffScreen;
    }

    public void SetExitEnabled(bool value, bool show_description)
    {
        m_ExitEnabled = value;
        m_ShowDescription = show_description;
        // Forcing the previous state to offscreen makes the next on-screen frame run the restore
        // branch, which applies the new exit and description flags.
        if(!m_PreviousOffscreen)
        {
            m_PreviousOffscreen = true;
        }
    }
}
