/*
 * Keeps a popup of action buttons over a world-space target and fills a tooltip with damage, focus
 * cost, timing text and a scaled preview of the player's and target's action timelines. The
 * scene's display is reached through the static Instance, which Awake sets. Initialize must run
 * before a target is set, because LateUpdate's positioning reads the camera and rects it stores.
 * AddAction fills the button list that CleanUpNavigation and LoadFirstGamepadObject read, and
 * ClearActionList empties it. Pointer enter and exit keep a hover flag and forward it to
 * PlayerActor.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class ActionButtonDisplay : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler
{
    private static ActionButtonDisplay instance;
    public static ActionButtonDisplay Instance
    {
        get
        {
            if (instance == null)
            {
                // Awake assigns the real instance; before that, the scene's display is looked up.
                instance = FindObjectOfType<ActionButtonDisplay>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Its height bounds the vertical clamp in UpdatePosition, and its lossy scale divides the
    /// corners in GetTransformedCorners.
    /// </summary>
    private RectTransform m_CanvasRoot;
    private float m_CachedWidth = 0;
    private float m_CachedHeight = 0;

    /// <summary>
    /// Moved every frame by UpdatePosition. Its parent's rect is the space the screen point is
    /// converted into, and the tooltip is reparented under it.
    /// </summary>
    public RectTransform m_RootTransform;
    public GameObject m_ActionButtonPrefab;
    /// <summary>
    /// The world transform the popup follows; while it is null or destroyed, positioning stops.
    /// </summary>
    private Transform m_Target;
    private List<ActionButton> m_ActionButtonList = new List<ActionButton>();
    private Camera m_Camera;
    private RectTransform m_Rect;
    private RectTransform m_Container;
    private RectTransform m_TimelineRect;
    /// <summary>
    /// Set by the pointer handlers and cleared when the container is hidden.
    /// </summary>
    private bool m_MouseHovering = false;
    private CanvasGroup m_CanvasGroup;

    [Header("Tooltip")]
    [SerializeField] private GameObject m_DamageHealthIcon;
    [SerializeField] private TextMeshProUGUI m_DamageHealthText;
    [SerializeField] private GameObject m_DamageFocusIcon;
    [SerializeField] private TextMeshProUGUI m_DamageFocusText;
    [SerializeField] private GameObject m_DamageStunIcon;
    [SerializeField] private TextMeshProUGUI m_DamageStunText;

    [Space(10f)]
    [SerializeField] private GameObject m_CostContainer;
    [SerializeField] private GameObject m_CostHealthIcon;
    [SerializeField] private TextMeshProUGUI m_CostHealthText;
    [SerializeField] private GameObject m_CostFocusIcon;
    [SerializeField] private TextMeshProUGUI m_CostFocusText;
    [SerializeField] private GameObject m_CostStunIcon;
    [SerializeField] private TextMeshProUGUI m_CostStunText;

    [Space(10f)]
    [SerializeField] private TextMeshProUGUI m_TimeText;

    [Space(10f)]
    public RectTransform m_ActionPreviewContainerPlayer;
    public RectTransform m_ActionPreviewContainerTarget;
    public RectTransform m_ActionPreviewIntroPlayer;
    public RectTransform m_ActionPreviewIntroTarget;
    /// <summary>
    /// Pooled preview slots. ShowTooltip fills one slot per execution component and hides the rest,
    /// so components beyond the slot count are not shown.
    /// </summary>
    public List<RectTransform> m_ActionPreviewExecutionListPlayer;
    public List<RectTransform> m_ActionPreviewExecutionListTarget;

    [Space(10f)]
    [SerializeField] private RectTransform m_ToolTipContainer;
    [SerializeField] private TextMeshProUGUI m_ToolTipText;
    [SerializeField] private TextMeshProUGUI m_ToolTipHealthText;
    [SerializeField] private TextMeshProUGUI m_ToolTipFocusText;
    [SerializeField] private TextMeshProUGUI m_ToolTipStunText;
    [SerializeField] private TextMeshProUGUI m_ToolTipHitText;

    void Awake()
    {
        instance = this;
        // CanvasRoot must already exist when this Awake runs.
        m_CanvasRoot = CanvasRoot.Instance.GetComponent<RectTransform>();
    }

    // Start is called before the first frame update
    void Start()
    {
        this.m_ToolTipContainer.gameObject.SetActive(false);
        // The timeline display's height is used as the top margin of the vertical clamp.
        this.m_TimelineRect = TimelineHandler.Instance.GetTimelineDisplay().GetComponent<RectTransform>();
    }

    /// <summary>
    /// Stores the camera and rects that UpdatePosition needs; m_RootTransform must have a parent
    /// with a RectTransform.
    /// </summary>
    public void Initialize(Camera camera)
    {
        m_Camera = camera;
        m_Rect = GetComponent<RectTransform>();
        m_Container = m_RootTransform.parent.GetComponent<RectTransform>();
        m_CanvasGroup = GetComponent<CanvasGroup>();
    }

    void LateUpdate()
    {
        UpdatePosition();
    }

    public virtual void UpdatePosition()
    {
        // Need for when timeline is destroyed
        if (!m_Target)
        {
            return;
        }

        Vector3 screenPos = m_Camera.WorldToScreenPoint(m_Target.position + new Vector3(0, 0f, 0));

        Vector2 localPos;
        // A null camera is the conversion for a screen-space overlay canvas.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Container, (Vector2)screenPos, null, out localPos);

        localPos = new Vector3(localPos.x, localPos.y + 15);

        float halfCanvasRoot = m_CanvasRoot.sizeDelta.y / 2.0f;
        // Only y is clamped. For example, with a canvas root 1080 high (half 540), this rect 200
        // high and the timeline 150 high, y stays between -540+300 = -240 and 540-225 = 315.
        m_RootTransform.anchoredPosition = new Vector2(localPos.x, Mathf.Clamp(localPos.y,-halfCanvasRoot+(m_Rect.sizeDelta.y+100), halfCanvasRoot - (m_TimelineRect.sizeDelta.y + 75)));
    }

    /// <summary>
    /// Only Health and focus damage, stun and focus cost are shown. In push mode the stun line
    /// always reads "+ 0.5s".
    /// </summary>
    public void ShowTooltip(ActionButton target, int health_damage, int focus_damage, float stun_amt, int focus_cost, string time_values, string action_breakdown, string health_string, string focus_string, string stun_string, string hit_string, bool push_mode)
    {
        RectTransform rect = target.GetDescriptionContainer().GetComponent<RectTransform>();
        this.m_ToolTipContainer.gameObject.SetActive(true);

        // Values are shown without sign, and a zero value hides both its icon and its text.
        this.m_DamageHealthText.text = (Mathf.Abs(health_damage)).ToString();
        this.m_DamageHealthIcon.SetActive(health_damage != 0);
        this.m_DamageHealthText.gameObject.SetActive(health_damage != 0);

        this.m_DamageFocusIcon.SetActive(focus_damage != 0);
        this.m_DamageFocusText.gameObject.SetActive(focus_damage != 0);
        this.m_DamageFocusText.text = (Mathf.Abs(focus_damage)).ToString();
        
        this.m_DamageStunIcon.SetActive(stun_amt > 0.0f);
        this.m_DamageStunText.gameObject.SetActive(stun_amt > 0.0f);
        // Stun shows with one decimal; 2 becomes "2.0s". It is hidden unless greater than zero.
        this.m_DamageStunText.text = push_mode == true ? ("+ 0.5s") : (stun_amt.ToString("0.0") + "s");
        

        this.m_CostFocusIcon.SetActive(focus_cost != 0);
        // The cost container is shown only when there is a focus cost.
        this.m_CostContainer.SetActive(focus_cost != 0);
        this.m_CostFocusText.gameObject.SetActive(focus_cost != 0);
        this.m_CostFocusText.text = (Mathf.Abs(focus_cost)).ToString();

        m_TimeText.text = time_values;

        ActionDisplay playerAction;
        ActionDisplay targetAction;

        PlayerActor.Instance.GetToolTipActionInfo(out playerAction, out targetAction);

        RectTransform playerRect = playerAction.GetComponent<RectTransform>();
        // The target action may be absent; its amount then counts as zero.
        RectTransform targetRect = targetAction ? targetAction.GetComponent<RectTransform>() : null;

        // Each amount is how far the action's bar reaches past the timeline midpoint, and dividing
        // by the larger gives the longer bar full width. For example, player anchorMax.x 0.8 gives
        // 0.3, target 0.65 gives 0.15, so the player container's anchorMax.x becomes 1 and the
        // target's 0.5.
        float playerAmount = playerRect.anchorMax.x - 0.5f;
        float targetAmount = targetRect ? targetRect.anchorMax.x - 0.5f : 0.0f;
        float max = Mathf.Max(playerAmount, targetAmount);

        m_ActionPreviewContainerPlayer.anchorMax = new Vector2(playerAmount / max, 1.0f);
        m_ActionPreviewContainerTarget.anchorMax = new Vector2(targetAmount / max, 1.0f);

        RectTransform playerEndTransform = playerAction.m_ExecutionEnd.GetComponent<RectTransform>();
        // The intro segment copies the end marker's anchor and colour from the live timeline.
        m_ActionPreviewIntroPlayer.anchorMax = playerEndTransform.anchorMax;
        m_ActionPreviewIntroPlayer.GetComponent<Image>().color = playerAction.m_ExecutionEnd.color;

        

        for (int i = 0; i < m_ActionPreviewExecutionListPlayer.Count; i ++)
        {
            if (i < playerAction.m_ExecutionComponents.Count)
            {
                RectTransform playerExecutionTransform = playerAction.m_ExecutionComponents[i].GetComponent<RectTransform>();

                m_ActionPreviewExecutionListPlayer[i].gameObject.SetActive(true);
                m_ActionPreviewExecutionListPlayer[i].anchorMin = playerExecutionTransform.anchorMin;
                m_ActionPreviewExecutionListPlayer[i].anchorMax = playerExecutionTransform.anchorMax;
                m_ActionPreviewExecutionListPlayer[i].GetComponent<Image>().sprite = playerAction.m_ExecutionComponents[i].sprite;

            }
            else
            {
                m_ActionPreviewExecutionListPlayer[i].gameObject.SetActive(false);
            }
        }

        

        // Target preview segments are updated only when there is a target; otherwise the target
        // container keeps the zero width set above.
        if(targetAction)
        {
            float targetStartingPoint = targetRect.anchorMin.x;
            float targetEndingPoint = targetRect.anchorMax.x;

            m_ActionPreviewIntroTarget.GetComponent<Image>().color = targetAction.m_ExecutionEnd.color;

            RectTransform targetEndTransform = targetAction.m_ExecutionEnd.GetComponent<RectTransform>();
            Vector2 targetEndValue = targetEndTransform.anchorMax;

            // The first Map takes the end marker's 0..1 position into the target bar's span on the
            // timeline, the second takes the span from 0.5 to the bar's end into 0..1 of the
            // preview.
            float remappedTargetEnd = MathN.Map(MathN.Map(targetEndValue.x, 0.0f, 1.0f, targetStartingPoint, targetEndingPoint), 0.5f, targetEndingPoint, 0.0f, 1.0f);

            // Clamp01 keeps the anchor inside the preview container.
            m_ActionPreviewIntroTarget.anchorMax = new Vector2(Mathf.Clamp01(remappedTargetEnd), targetEndValue.y);

            for (int i = 0; i < m_ActionPreviewExecutionListTarget.Count; i++)
            {
                if (i < targetAction.m_ExecutionComponents.Count)
                {
                    m_ActionPreviewExecutionListTarget[i].gameObject.SetActive(true);

                    RectTransform targetExecutionTransform = targetAction.m_ExecutionComponents[i].GetComponent<RectTransform>();
                    Vector2 targetExecutionAnchorMin = targetExecutionTransform.anchorMin;
                    Vector2 targetExecutionAnchorMax = targetExecutionTransform.anchorMax;

                    // Each component's anchors go through the same two Maps as the intro end, so
                    // segments line up with it.
                    float remappedTargetRemappingAnchorMin = MathN.Map(targetExecutionAnchorMin.x, 0.0f, 1.0f, targetStartingPoint, targetEndingPoint);
                    float remappedTargetRemappingAnchorMax = MathN.Map(targetExecutionAnchorMax.x, 0.0f, 1.0f, targetStartingPoint, targetEndingPoint);

                    float remappedAMinTarget = MathN.Map(remappedTargetRemappingAnchorMin, 0.5f, targetEndingPoint, 0.0f, 1.0f);
                    float remappedAMaxTarget = MathN.Map(remappedTargetRemappingAnchorMax, 0.5f, targetEndingPoint, 0.0f, 1.0f);

                    m_ActionPreviewExecutionListTarget[i].anchorMin = new Vector2(Mathf.Clamp01(remappedAMinTarget), targetExecutionAnchorMin.y);
                    m_ActionPreviewExecutionListTarget[i].anchorMax = new Vector2(Mathf.Clamp01(remappedAMaxTarget), targetExecutionAnchorMax.y);

                    m_ActionPreviewExecutionListTarget[i].GetComponent<Image>().sprite = targetAction.m_ExecutionComponents[i].sprite;
                }
                else
                {
                    m_ActionPreviewExecutionListTarget[i].gameObject.SetActive(false);
                }
            }
        }

        this.m_ToolTipText.text = action_breakdown;
        this.m_ToolTipHealthText.text = health_string;
        this.m_ToolTipFocusText.text = focus_string;
        this.m_ToolTipStunText.text = stun_string;
        this.m_ToolTipHitText.text = hit_string;

        // Parenting to the description container with no world-position change places the tooltip
        // at that container's top-right corner, 29 units high. Reparenting with worldPositionStays
        // keeps that spot while moving it under the root.
        this.m_ToolTipContainer.SetParent(rect, false);
        this.m_ToolTipContainer.anchorMin = new Vector2(1.0f, 1.0f);
        this.m_ToolTipContainer.anchorMax = new Vector2(1.0f, 1.0f);
        this.m_ToolTipContainer.offsetMin = new Vector2(0.0f, 0.0f);
        this.m_ToolTipContainer.offsetMax = new Vector2(0.0f, 29.0f);
        this.m_ToolTipContainer.SetParent(m_RootTransform, true);
        // The tooltip is rebuilt at once so its size matches the new text in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(this.m_ToolTipContainer);
    }

    public void HideTooltip()
    {
        this.m_ToolTipContainer.gameObject.SetActive(false);
    }

    public void SetTarget(Transform target)
    {
        m_Target = target;
    }

    public void RebuildLayout()
    {
        LayoutRebuilder.MarkLayoutForRebuild(m_Rect);
    }

    private bool m_PrevVisibility = false;

    /// <summary>
    /// The object is activated first because a coroutine can't start on an inactive object.
    /// </summary>
    public void SetContainerVisibility(bool value)
    {
        this.gameObject.SetActive(value);
        if (value)
        {
            // Alpha stays zero for the frame in which the container is enabled, and DelayShow
            // restores it one frame later.
            m_CanvasGroup.alpha = 0.0f;
            StartCoroutine(DelayShow());
            this.m_ToolTipContainer.gameObject.SetActive(false);
            DataLoader.m_GlobalData.m_ContextActionPullup.Post(this.gameObject);
        }
        if (!value)
        {
            // On hide, the pullup event is posted only if the previous call showed the container,
            // so repeated hides post nothing.
            if (m_PrevVisibility)
            {
                DataLoader.m_GlobalData.m_ContextActionPullup.Post(this.gameObject);
            }
            m_MouseHovering = false;
            HideTooltip();
        }
        m_PrevVisibility = value;
    }

    private IEnumerator DelayShow()
    {
        yield return null;
        m_CanvasGroup.alpha = 1.0f;
    }

    /// <summary>
    /// Destroys every child, going from the last index down, and replaces the list so old buttons
    /// are no longer referenced.
    /// </summary>
    public void ClearActionList()
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
        m_ActionButtonList = new List<ActionButton>();
    }

    /// <summary>
    /// The ActionButton is on the prefab's first child, not its root. Parenting with false keeps
    /// the prefab's local layout values, and the new button is rebuilt at once while the container
    /// is only marked for rebuild.
    /// </summary>
    public ActionButton AddAction(ActionDefinition action_def)
    {
        GameObject prefab = Instantiate(m_ActionButtonPrefab);
        RectTransform prefabRect = prefab.GetComponent<RectTransform>();
        ActionButton actionButton = prefab.transform.GetChild(0).GetComponent<ActionButton>();
        prefabRect.SetParent(this.transform, false);
        actionButton.Initialize(action_def.m_Name, action_def.m_DisplayName, action_def.m_NameTerm.mTerm);
        actionButton.SetActionDisplay(this);
        m_ActionButtonList.Add(actionButton);
        LayoutRebuilder.ForceRebuildLayoutImmediate(prefabRect);
        LayoutRebuilder.MarkLayoutForRebuild(m_Rect);
        return actionButton;
    }

    /// <summary>
    /// Only the first and last enabled buttons are linked, wrapping around to each other; buttons
    /// between them keep their navigation. With a single button in the list its links are cleared,
    /// and with fewer than two enabled buttons nothing changes. For example, with [A, B disabled,
    /// C, D], A goes up to D and down to C, and D goes up to C and down to A.
    /// </summary>
    public void CleanUpNavigation()
    {
        if (m_ActionButtonList.Count == 1)
        {
            m_ActionButtonList[0].SetUpNavigation(null);
            m_ActionButtonList[0].SetDownNavigation(null);
            return;
        }

        HoverButton hoverButton1 = null;
        HoverButton hoverButton2 = null;
        for (int i = 0; i < m_ActionButtonList.Count; i++)
        {
            if (!m_ActionButtonList[i].GetDisabled())
            {
                if (hoverButton1 == null)
                {
                    hoverButton1 = m_ActionButtonList[i];
                }
                else
                {
                    // Overwritten by each later enabled button, so it ends as the last enabled
                    // one.
                    hoverButton2 = m_ActionButtonList[i];
                }
            }
        }

        if (hoverButton1 == null || hoverButton2 == null)
        {
            return;
        }

        for (int i = 0; i < m_ActionButtonList.Count; i++)
        {
            if (!m_ActionButtonList[i].GetDisabled())
            {
                ActionButton component = m_ActionButtonList[i];
                if (component == hoverButton1)
                {
                    component.SetUpNavigation(hoverButton2.GetButton());
                    component.SetDownNavigation(m_ActionButtonList[GetNextValidButton(i)].GetButton());
                }
                else if (component == hoverButton2)
                {
                    component.SetUpNavigation(m_ActionButtonList[GetPreviousValidButton(i)].GetButton());
                    component.SetDownNavigation(hoverButton1.GetButton());
                }
            }
        }
    }

    /// <summary>
    /// Returns the index of the next enabled button after start, or 0 if none follows, even when
    /// button 0 is disabled.
    /// </summary>
    private int GetNextValidButton(int start)
    {
        for (int i = start + 1; i < m_ActionButtonList.Count; i++)
        {
            if (!m_ActionButtonList[i].GetDisabled())
            {
                return i;
            }
        }
        return 0;

    }

    /// <summary>
    /// Returns the index of the nearest enabled button before start, or 0 if none precedes it.
    /// </summary>
    private int GetPreviousValidButton(int start)
    {
        for (int i = start - 1; i >= 0; i--)
        {
            if (!m_ActionButtonList[i].GetDisabled())
            {
                return i;
            }
        }
        return 0;

    }

    public bool GetMouseHovering()
    {
        return this.m_MouseHovering;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        this.m_MouseHovering = true;
        PlayerActor.Instance.SetPointerEnteredActionButtonDisplay(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this.m_MouseHovering = false;
        PlayerActor.Instance.SetPointerEnteredActionButtonDisplay(false);
    }

    /// <summary>
    /// Selects button 0 whether or not it is disabled, and needs at least one button in the list.
    /// </summary>
    public void LoadFirstGamepadObject()
    {
        EventSystem.current.SetSelectedGameObject(m_ActionButtonList[0].gameObject);
    }

    /// <summary>
    /// Converts the rect's world corners into canvas-root units by dividing each axis by the root's
    /// lossy scale, then shifts them by half the cached width and height. For example, at scale 0.5
    /// a corner at x 100 becomes 200 before the shift.
    /// </summary>
    private Vector3[] GetTransformedCorners(RectTransform rect)
    {
        Vector3[] array = new Vector3[4];
        rect.GetWorldCorners(array);
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = new Vector3(array[i].x * (1.0f / m_CanvasRoot.lossyScale.x), array[i].y * (1.0f / m_CanvasRoot.lossyScale.y), array[i].z * (1.0f / m_CanvasRoot.lossyScale.z));
            array[i] = new Vector3(array[i].x - m_CachedWidth / 2.0f, array[i].y - m_CachedHeight / 2.0f, array[i].z);
        }
        return array;
    }
    
}
