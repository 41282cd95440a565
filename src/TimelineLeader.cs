/*
 * Draws a four-point UI line from a source rect to a target rect in canvas space. Enable stores
 * the rects, the offset and the canvas root, shows the line and draws once. LateUpdate redraws
 * each frame, but the points are rewritten only when the bottom-left corner of either rect has
 * moved. Disable hides the line and clears both rects, which stops all redrawing.
 */
using UnityEngine;

public class TimelineLeader : MonoBehaviour
{
    private RectTransform m_Source;
    private RectTransform m_Target;
    private float m_SourceOffset;

    [SerializeField] private UILineRenderer m_Line = null;
    [SerializeField] private bool m_RightSided = false;
    [SerializeField] private float m_Offset = 50f;
    /// <summary>
    /// Corner 0 of each rect from the last redraw; comparing against these lets unchanged frames
    /// skip the rewrite.
    /// </summary>
    private Vector3 m_CachedTargetPoint = Vector3.zero;
    private Vector3 m_CachedSourcePoint = Vector3.zero;
    /// <summary>
    /// Copied from the canvas root's sizeDelta and used by GetTransformedCorners to move the origin
    /// to the canvas centre.
    /// </summary>
    private float m_CachedWidth = 0f;
    private float m_CachedHeight = 0f;

    public string m_CacheActorName;

    private RectTransform m_CanvasRoot;
    private RectTransform m_Root;
    private UnityEngine.UI.CanvasScaler m_CanvasScaler;
    private Camera m_Camera;

    public void Enable(RectTransform source, RectTransform target, float offset, string actor_name)
    {
        m_CanvasRoot = CanvasRoot.Instance.GetComponent<RectTransform>();
        m_CanvasScaler = m_CanvasRoot.GetComponent<UnityEngine.UI.CanvasScaler>();

        m_CacheActorName = actor_name;
        m_Source = source;
        m_Target = target;
        m_SourceOffset = offset;
        m_Line.gameObject.SetActive(true);
        m_Camera = PlayerActor.Instance.GetCamera();
        m_Root = transform.parent.GetComponent<RectTransform>();
        UpdateLine();
    }

    public void Disable()
    {
        m_Line.gameObject.SetActive(false);
        m_Source = null;
        m_Target = null;
    }

    private void LateUpdate()
    {
        UpdateLine();
    }

    private void UpdateLine()
    {
        // Unity's object test is false for null or destroyed rects, so nothing is drawn after
        // Disable.
        if (m_Target && m_Source)
        {
            Vector3[] target_transform_corners = GetTransformedCorners(m_Target);
            Vector3[] source_transform_corners = GetTransformedCorners(m_Source);

            // Only corner 0 is compared, so a change that leaves the bottom-left corner of both
            // rects in place does not redraw.
            if (target_transform_corners[0] != m_CachedTargetPoint || source_transform_corners[0] != m_CachedSourcePoint)
            {
                m_CachedTargetPoint = target_transform_corners[0];
                m_CachedSourcePoint = source_transform_corners[0];

                m_CachedWidth = m_CanvasRoot.sizeDelta.x;
                m_CachedHeight = m_CanvasRoot.sizeDelta.y;


                // GetWorldCorners orders corners bottom-left, top-left, top-right, bottom-right,
                // so corner 2 gives the right edge and corner 1 the left edge.
                float source_x = m_RightSided ? source_transform_corners[2].x : source_transform_corners[1].x;
                // The midpoint of corners 2 and 3 is the vertical middle of the right edge: y
                // values 100 and 40 give 70.
                float source_y = Mathf.Lerp(source_transform_corners[2].y, source_transform_corners[3].y, 0.5f);

                // The signs push the line away from the chosen side: left-sided, m_Offset 50,
                // m_SourceOffset 20, source_x 300 gives point 0 at x 250 and point 1 at x 230.
                float offset = m_RightSided ? m_Offset : -m_Offset;
                float srcOffset = m_RightSided ? m_SourceOffset : -m_SourceOffset;

                // m_Line.Points must already hold at least four entries; they are overwritten in
                // place.
                m_Line.Points[0] = new Vector2(source_x + offset, source_y);
                m_Line.Points[1] = new Vector2(source_x + offset + srcOffset, source_y);

                // The midpoint of the top corners gives the centre of the target's top edge;
                // points 2 and 3 sit 30 and 15 units above that edge.
                float target_x = Mathf.Lerp(target_transform_corners[2].x, target_transform_corners[1].x, 0.5f);
                m_Line.Points[2] = new Vector2(target_x, target_transform_corners[2].y + 30f);
                m_Line.Points[3] = new Vector2(target_x, target_transform_corners[2].y + 15f);

                // Marks the line's mesh for rebuild so the new points are drawn.
                m_Line.SetVerticesDirty();
            }
        }
    }

    /// <summary>
    /// Divides each world corner by the canvas root's lossyScale per axis, then subtracts half the
    /// cached canvas size. Example: scale 0.5 and world x 400 give 800; a width of 1920 then gives
    /// 800 - 960 = -160.
    /// </summary>
    private Vector3[] GetTransformedCorners(RectTransform rect)
    {
        Vector3[] corners = new Vector3[4];
        rect.GetWorldCorners(corners);

        for (int i = 0; i < corners.Length; i++)
        {
            // Inversely transform the corner.
            corners[i] = new Vector3(corners[i].x * (1f / m_CanvasRoot.lossyScale.x),
                corners[i].y * (1f / m_CanvasRoot.lossyScale.y), corners[i].z * (1f / m_CanvasRoot.lossyScale.z));

            corners[i] = new Vector3(corners[i].x - m_CachedWidth / 2f, corners[i].y - m_CachedHeight / 2f, corners[i].z);
        }

        return corners;
    }
}
