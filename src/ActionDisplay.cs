/*
 * Draws one action as a horizontal bar inside an actor's timeline row, placed only through
 * RectTransform anchors whose x runs from 0 to 1 across the row. Callers set it up in order: style
 * flags (SetBright, SetPlayer, EnableSafeInterrupt), then SetText, then SetAnchors, then
 * SetExecutionPoints, which splits the bar into an end segment plus marker and label children.
 * StepAnchors later slides the bar left, and SetCompleted, SetInterrupt, SetDead or EnableStun
 * change how it looks. DeInitialize moves the bar off the row and puts marker and label objects
 * into per-instance pools, so the next setup reuses them instead of loading the prefabs again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class ActionDisplay : MonoBehaviour
{
    private Image m_BackgroundImage;
    private Sprite m_MaximizedSprite;
    /// <summary>
    /// Marker images for the current layout, one per execution point; DeInitialize moves their
    /// GameObjects into m_ExecutionComponentPool.
    /// </summary>
    public List<Image> m_ExecutionComponents = new List<Image>();
    /// <summary>
    /// Taken from the front by GetExecutionComponent, so pooled markers come back in the order they
    /// were released.
    /// </summary>
    private List<GameObject> m_ExecutionComponentPool = new List<GameObject>();

    private List<Image> m_MinimizedExecutionImages = new List<Image>();
    private List<GameObject> m_MinizedExecutionimagePool = new List<GameObject>();
    /// <summary>
    /// Segment from the bar's start to the first execution point; GetExecutionEnd creates it on
    /// first use, and it is kept across DeInitialize rather than pooled.
    /// </summary>
    public Image m_ExecutionEnd;
    /// <summary>
    /// One label per marker, anchored to the same span as that marker.
    /// </summary>
    private List<TextMeshProUGUI> m_ExecutionStrings = new List<TextMeshProUGUI>();
    private List<GameObject> m_ExecutionStringPool = new List<GameObject>();


    [SerializeField] private Color m_BrightColor;
    [SerializeField] private Color m_MutedColor;
    [SerializeField] private Color m_MutedColorPlayer;
    [SerializeField] private Sprite m_GradientSprite;
    [SerializeField] private Sprite m_SolidSprite;
    [SerializeField] private TextMeshProUGUI m_DurationText;
    [SerializeField] private TextMeshProUGUI m_Text;
    [SerializeField] private Image m_InterruptMarker;
    [SerializeField] private Image m_StunImage;
    [SerializeField] private Image m_DeadImage;    
    
    private string m_ActionName;
    /// <summary>
    /// Localization term copied onto each execution label in SetExecutionPoints, so SetText must
    /// run before it.
    /// </summary>
    string m_ActionNameTerm;
    private Image m_Image;
    private Mask m_Mask;

    private bool m_Bright = false;
    private bool m_PlayerStyle = false;
    /// <summary>
    /// Picks the solid sprite instead of the gradient sprite for markers; it is read only when
    /// SetExecutionPoints builds them.
    /// </summary>
    private bool m_SafeInterrupt = false;
    
    /// <summary>
    /// Fetched on demand by SetAnchors, StepAnchors, SetInterrupt and EnableStun; DeInitialize and
    /// SetAsPreTimeAction use it without that check, so one of those methods must run first.
    /// </summary>
    private RectTransform m_Rect;

    /// <summary>
    /// The background Image and Mask stay off until SetCompleted, so an action in progress shows
    /// only its children.
    /// </summary>
    void Awake()
    {
        m_BackgroundImage = GetComponent<Image>();
        m_MaximizedSprite = m_BackgroundImage.sprite;
        m_DeadImage.enabled = false;

        m_Mask = GetComponent<Mask>();
        m_BackgroundImage.enabled = false;
        m_Mask.enabled = false;

        m_InterruptMarker.gameObject.SetActive(false);
    }

    /// <summary>
    /// Anchors of -1 put the bar left of the row, where the row's cleanup treats any anchorMax.x
    /// below 0 as gone. Markers and labels are deactivated and pooled, not destroyed, while the end
    /// segment stays as a child for reuse.
    /// </summary>
    public void DeInitialize()
    {
        m_Rect.anchorMin = new Vector2(-1, -1);
        m_Rect.anchorMax = new Vector2(-1, -1);
        m_Rect.sizeDelta = Vector3.zero;

        m_MaximizedSprite = m_BackgroundImage.sprite;
        m_DeadImage.enabled = false;
        m_BackgroundImage.enabled = false;
        m_Mask.enabled = false;
        m_InterruptMarker.gameObject.SetActive(false);
        m_StunImage.gameObject.SetActive(false);

        m_DurationText.text = "";
        m_Text.text = "";

        foreach(Image image in m_ExecutionComponents)
        {
            m_ExecutionComponentPool.Add(image.gameObject);
            image.gameObject.SetActive(false);

        }
        m_ExecutionComponents.Clear();

        foreach (TextMeshProUGUI text in m_ExecutionStrings)
        {
            m_ExecutionStringPool.Add(text.gameObject);
            text.gameObject.SetActive(false);
        }
        m_ExecutionStrings.Clear();
    }

    /// <summary>
    /// The Localize component's term drives the shown name; duration uses default float formatting,
    /// so 1.5 gives "1.5s".
    /// </summary>
    public void SetText(string value, float duration, string term)
    {
        m_Text.GetComponent<I2.Loc.Localize>().Term = term;

        m_ActionName = value;
        m_ActionNameTerm = term;
        m_Text.alignment = TextAlignmentOptions.MidlineLeft;
        m_DurationText.text = duration.ToString() + "s";
    }

    /// <summary>
    /// Rounds to one decimal place, so 2.36 gives "2.4s"; zero or a negative value empties the
    /// label, which is how a completed action clears it.
    /// </summary>
    public void SetDuration(float duration)
    {
        if (duration > 0.0f)
            m_DurationText.text = duration.ToString("0.0") + "s";
        else
            m_DurationText.text = "";
    }

    public void SetBright(bool value)
    {
        m_Bright = value;
    }

    /// <summary>
    /// Order of precedence: bright wins, then the player's muted colour, then the general muted
    /// colour; the result tints the end segment.
    /// </summary>
    private Color GetIntroBright()
    {
        if (m_Bright)
            return m_BrightColor;
        else
        {
            if (m_PlayerStyle)
            {
                return m_MutedColorPlayer;
            }
            else
            {
                return m_MutedColor;
            }
        }
    }

    public void SetPlayer()
    {
        m_PlayerStyle = true;
    }

    /// <summary>
    /// The bar spans min to max across the row at full height; a zero sizeDelta makes the rect
    /// match its anchors exactly.
    /// </summary>
    public void SetAnchors(float min, float max)
    {
        if (!m_Rect)
            m_Rect = GetComponent<RectTransform>();

        m_Rect.anchorMin = new Vector2(min, 0.0f);
        m_Rect.anchorMax = new Vector2(max, 1.0f);
        m_Rect.sizeDelta = Vector3.zero;
    }

    /// <summary>
    /// Shifts both edges left by diff and keeps the width: anchors 0.5..0.8 stepped by 0.1 become
    /// 0.4..0.7.
    /// </summary>
    public void StepAnchors(float diff)
    {
        if (!m_Rect)
            m_Rect = GetComponent<RectTransform>();

        m_Rect.anchorMin = new Vector2(m_Rect.anchorMin.x - diff, 0.0f);
        m_Rect.anchorMax = new Vector2(m_Rect.anchorMax.x - diff, 1.0f);
        m_Rect.sizeDelta = Vector3.zero;
    }

    /// <summary>
    /// Cuts the bar's right edge back to 0.5 and multiplies child anchors by factor, so children
    /// keep their positions on the row. Example: a bar at 0.2..0.8 (width 0.6) becomes 0.2..0.5
    /// (width 0.3), so factor is 2; a marker at 0.25 of the old bar sits at row x 0.35, and at 0.5
    /// of the new bar it is still at row x 0.35.
    /// </summary>
    public void SetInterrupt()
    {
        if (!m_Rect)
            m_Rect = GetComponent<RectTransform>();

        float old_width = m_Rect.anchorMax.x - m_Rect.anchorMin.x;
        // Expects the left anchor to lie left of 0.5; at exactly 0.5 this divisor is zero.
        float new_anchor_min = 0.5f - m_Rect.anchorMin.x;
        float factor = old_width / new_anchor_min;

        m_Rect.anchorMax = new Vector2(0.5f, 1.0f);
        for(int i = 0; i < m_ExecutionComponents.Count; i++)
        {
            RectTransform rect = m_ExecutionComponents[i].GetComponent<RectTransform>();
            rect.anchorMin = new Vector2(rect.anchorMin.x * factor, rect.anchorMin.y);
            rect.anchorMax = new Vector2(rect.anchorMax.x * factor, rect.anchorMax.y);
        }

        for (int i = 0; i < m_ExecutionStrings.Count; i++)
        {
            RectTransform rect = m_ExecutionStrings[i].GetComponent<RectTransform>();
            rect.anchorMin = new Vector2(rect.anchorMin.x * factor, rect.anchorMin.y);
            rect.anchorMax = new Vector2(rect.anchorMax.x * factor, rect.anchorMax.y);
        }

        RectTransform end_rect = m_ExecutionEnd.GetComponent<RectTransform>();
        end_rect.anchorMin = new Vector2(end_rect.anchorMin.x * factor, end_rect.anchorMin.y);
        end_rect.anchorMax = new Vector2(end_rect.anchorMax.x * factor, end_rect.anchorMax.y);


        m_InterruptMarker.enabled = true;
        m_InterruptMarker.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows or hides the name and the per-marker labels; marker images stay visible either way.
    /// </summary>
    public void SetMaximized(bool value)
    {
        if (m_Text)
            m_Text.enabled = value;

        foreach (TextMeshProUGUI text in m_ExecutionStrings)
        {
            if (text)
                text.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Turns on the background and Mask that Awake switched off, giving a finished action a filled
    /// bar whose children are clipped to it.
    /// </summary>
    public void SetCompleted()
    {
        GetComponent<Image>().enabled = true;
        GetComponent<Mask>().enabled = true;
    }

    /// <summary>
    /// Fills the left half of the row, up to the 0.5 mark where new actions start; it uses m_Rect
    /// without fetching it, so SetAnchors must have run first.
    /// </summary>
    public void SetAsPreTimeAction()
    {
        m_Rect.anchorMin = new Vector2(0.0f, 0.0f);
        m_Rect.anchorMax = new Vector2(0.5f, 1.0f);
    }

    public void EnableSafeInterrupt(bool value)
    {
        m_SafeInterrupt = value;
    }

    public void EnableStun()
    {
        if (!m_Rect)
            m_Rect = GetComponent<RectTransform>();

        m_StunImage.gameObject.SetActive(true);
    }

    public void SetDead()
    {
        m_DeadImage.enabled = true;
    }

    /// <summary>
    /// values are fractions of the bar's width and must contain at least one element. A lone 1.0
    /// makes the end segment cover the whole bar, shows the name and adds no markers. Otherwise the
    /// end segment spans 0..values[0], and each value starts a marker that runs to the next value
    /// or to 1.0: {0.3, 0.7} gives an end segment at 0..0.3 and markers at 0.3..0.7 and 0.7..1.0.
    /// </summary>
    public void SetExecutionPoints(float[] values, string[] texts)
    {
        if (values.Length == 1 && values[0] == 1.0f)
        {
            var end = GetExecutionEnd();
            end.color = GetIntroBright();
            end.transform.SetAsFirstSibling();

            m_Text.gameObject.SetActive(true);
            RectTransform rect = end.GetComponent<RectTransform>();
            rect.anchorMin = new Vector2(0.0f, 0.0f);
            rect.anchorMax = new Vector2(1.0f, 1.0f);
            return;
        }
        else
        {
            m_Text.gameObject.SetActive(false);
        }


        // With a non-empty array this is always true, since the lone-1.0 case has already
        // returned.
        if(values.Length > 1 || values[0] != 1.0f)
        {
            var end = GetExecutionEnd();
            end.transform.SetAsFirstSibling();
            end.color = GetIntroBright();
            RectTransform rect = end.GetComponent<RectTransform>();
            rect.anchorMin = new Vector2(0.0f, 0.0f);
            rect.anchorMax = new Vector2(values[0], 1.0f);
        }

        float prev_x = values[0];
        // Runs values.Length times; the last pass, where i equals values.Length, closes the marker
        // at 1.0.
        for(int i = 1; i <=values.Length; i++)
        {
            var item = GetExecutionComponent();
            RectTransform rect = item.GetComponent<RectTransform>();
            float rect_x = (i == values.Length) ? 1.0f : values[i];

            rect.anchorMin = new Vector2(prev_x, 0.0f);
            rect.anchorMax = new Vector2(rect_x, 1.0f);
            prev_x = rect_x;

            Image image = item.GetComponent<Image>();
            image.sprite = (m_SafeInterrupt) ? m_SolidSprite : m_GradientSprite;
            m_ExecutionComponents.Add(image);

            var text = GetExecutionString();
            m_ExecutionStrings.Add(text.GetComponent<TextMeshProUGUI>());
            // Each label shows the action's localized name over the span of its marker.
            text.GetComponent<I2.Loc.Localize>().Term = m_ActionNameTerm;
            RectTransform rect_t = text.GetComponent<RectTransform>();
            rect_t.anchorMin = rect.anchorMin;
            rect_t.anchorMax = rect.anchorMax;

        }
    }

    public void UpdateExecutionTexts(string[] texts)
    {
    }

    /// <summary>
    /// New markers load the ExecutionMarker resource and become the first sibling, so they draw
    /// behind the labels; pooled ones are reactivated where they already sit.
    /// </summary>
    GameObject GetExecutionComponent()
    {
        if (m_ExecutionComponentPool.Count == 0)
        {
            GameObject comp = Instantiate(Resources.Load("Timeline/ExecutionMarker") as GameObject);
            comp.transform.SetParent(transform, false);
            comp.transform.SetAsFirstSibling();
            return comp;
        }
        else
        {
            var comp = m_ExecutionComponentPool[0];
            m_ExecutionComponentPool.RemoveAt(0);
            comp.SetActive(true);
            return comp;
        }
    }

    /// <summary>
    /// Pools labels the same way as markers, but a new label is appended as the last sibling so it
    /// draws above the markers.
    /// </summary>
    GameObject GetExecutionString()
    {
        if (m_ExecutionStringPool.Count == 0)
        {
            GameObject comp = Instantiate(Resources.Load("Timeline/ExecutionString") as GameObject);
            comp.transform.SetParent(transform, false);
            return comp;
        }
        else
        {
            var comp = m_ExecutionStringPool[0];
            m_ExecutionStringPool.RemoveAt(0);
            comp.SetActive(true);
            return comp;
        }
    }

    /// <summary>
    /// Creates the end segment once and returns the same Image on every later call.
    /// </summary>
    Image GetExecutionEnd()
    {
        if (m_ExecutionEnd == null)
        {
            GameObject comp = Instantiate(Resources.Load("Timeline/ExecutionEnd") as GameObject);
            comp.transform.SetParent(transform, false);
            comp.transform.SetAsFirstSibling();
            m_ExecutionEnd = comp.GetComponent<Image>();
        }

        return m_ExecutionEnd;
    }

}
