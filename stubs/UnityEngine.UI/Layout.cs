// Stand-in for the UnityEngine.UI layout types (LayoutElement, LayoutGroup, Horizontal/VerticalLayoutGroup, RectOffset,
// LayoutRebuilder, LayoutUtility): a plain immediate layout pass over RectTransforms; child alignment is always upper left.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public class RectOffset
    {
        [SerializeField] private int m_Left, m_Right, m_Top, m_Bottom;

        public RectOffset() { }

        public int left { get { return m_Left; } set { m_Left = value; } }
        public int top { get { return m_Top; } set { m_Top = value; } }
        public int horizontal { get { return m_Left + m_Right; } }
        public int vertical { get { return m_Top + m_Bottom; } }
    }

    /// <summary>Sizes a layout child; a value below 0 means "not set".</summary>
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private float m_MinWidth = -1, m_MinHeight = -1, m_PreferredWidth = -1, m_PreferredHeight = -1,
            m_FlexibleWidth = -1, m_FlexibleHeight = -1;

        public float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
        public float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
        public float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();

        private readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
        private Vector2 m_TotalMinSize, m_TotalPreferredSize, m_TotalFlexibleSize;

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }

        protected List<RectTransform> rectChildren { get { return m_RectChildren; } }

        public virtual float minWidth { get { return m_TotalMinSize.x; } }
        public virtual float preferredWidth { get { return m_TotalPreferredSize.x; } }
        public virtual float flexibleWidth { get { return m_TotalFlexibleSize.x; } }
        public virtual float minHeight { get { return m_TotalMinSize.y; } }
        public virtual float preferredHeight { get { return m_TotalPreferredSize.y; } }
        public virtual float flexibleHeight { get { return m_TotalFlexibleSize.y; } }

        /// <summary>Collects the active RectTransform children into rectChildren.</summary>
        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            for (int i = 0; i < transform.childCount; i++)
            {
                RectTransform child = transform.GetChild(i) as RectTransform;
                if (child != null && child.gameObject.activeInHierarchy) m_RectChildren.Add(child);
            }
        }

        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            if (axis == 0)
            {
                m_TotalMinSize.x = totalMin; m_TotalPreferredSize.x = totalPreferred; m_TotalFlexibleSize.x = totalFlexible;
            }
            else
            {
                m_TotalMinSize.y = totalMin; m_TotalPreferredSize.y = totalPreferred; m_TotalFlexibleSize.y = totalFlexible;
            }
        }

        /// <summary>Offset of the first child from the left (axis 0) or top (axis 1) edge: the padding.</summary>
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            return axis == 0 ? m_Padding.left : m_Padding.top;
        }

        /// <summary>Anchors the child to the left or top edge, pos from that edge and size along the axis.</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null) return;
            Vector2 anchorMin = rect.anchorMin, anchorMax = rect.anchorMax, sizeDelta = rect.sizeDelta, anchored = rect.anchoredPosition;
            Vector2 pivot = rect.pivot;
            if (axis == 0)
            {
                anchorMin.x = 0f; anchorMax.x = 0f; sizeDelta.x = size; anchored.x = pos + size * pivot.x;
            }
            else
            {
                anchorMin.y = 1f; anchorMax.y = 1f; sizeDelta.y = size; anchored.y = -(pos + size * (1f - pivot.y));
            }
            rect.anchorMin = anchorMin;
            rect.anchorMax = anchorMax;
            rect.sizeDelta = sizeDelta;
            rect.anchoredPosition = anchored;
        }
    }

    /// <summary>Stacks the children one after the other with spacing, each at its preferred size when the group controls it.</summary>
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;

        private float ChildSize(RectTransform child, int axis)
        {
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            if (control) return LayoutUtility.GetPreferredSize(child, axis);
            return axis == 0 ? child.sizeDelta.x : child.sizeDelta.y;
        }

        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            float pad = axis == 0 ? padding.horizontal : padding.vertical;
            bool along = (axis == 1) == isVertical;
            float min = 0f, preferred = 0f, flexible = 0f;
            for (int i = 0; i < rectChildren.Count; i++)
            {
                RectTransform child = rectChildren[i];
                float childMin = LayoutUtility.GetMinSize(child, axis);
                float childPreferred = ChildSize(child, axis);
                float childFlexible = LayoutUtility.GetFlexibleSize(child, axis);
                if (along)
                {
                    float space = i > 0 ? m_Spacing : 0f;
                    min += childMin + space; preferred += childPreferred + space; flexible += childFlexible;
                }
                else
                {
                    min = Mathf.Max(min, childMin); preferred = Mathf.Max(preferred, childPreferred); flexible = Mathf.Max(flexible, childFlexible);
                }
            }
            SetLayoutInputForAxis(min + pad, Mathf.Max(min, preferred) + pad, flexible, axis);
        }

        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            bool along = (axis == 1) == isVertical;
            float pos = GetStartOffset(axis, 0f);
            for (int i = 0; i < rectChildren.Count; i++)
            {
                RectTransform child = rectChildren[i];
                float size = ChildSize(child, axis);
                SetChildAlongAxis(child, axis, pos, size);
                if (along) pos += size + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal() { base.CalculateLayoutInputHorizontal(); CalcAlongAxis(0, false); }
        public override void CalculateLayoutInputVertical() { CalcAlongAxis(1, false); }
        public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, false); }
        public override void SetLayoutVertical() { SetChildrenAlongAxis(1, false); }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal() { base.CalculateLayoutInputHorizontal(); CalcAlongAxis(0, true); }
        public override void CalculateLayoutInputVertical() { CalcAlongAxis(1, true); }
        public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, true); }
        public override void SetLayoutVertical() { SetChildrenAlongAxis(1, true); }
    }

    /// <summary>Sizes from a LayoutElement value when set, else from a LayoutGroup on the object, else the rect's own size.</summary>
    public static class LayoutUtility
    {
        private static float ElementValue(RectTransform rect, Func<LayoutElement, float> element, Func<LayoutGroup, float> group, float fallback)
        {
            if (rect == null) return 0f;
            LayoutElement e = rect.GetComponent<LayoutElement>();
            if (e != null && e.enabled && element(e) >= 0f) return element(e);
            LayoutGroup g = rect.GetComponent<LayoutGroup>();
            if (g != null && g.enabled) return group(g);
            return fallback;
        }

        public static float GetMinSize(RectTransform rect, int axis)
        {
            return axis == 0 ? ElementValue(rect, e => e.minWidth, g => g.minWidth, 0f)
                             : ElementValue(rect, e => e.minHeight, g => g.minHeight, 0f);
        }

        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            if (rect == null) return 0f;
            float size = axis == 0 ? rect.rect.width : rect.rect.height;
            float preferred = axis == 0 ? ElementValue(rect, e => e.preferredWidth, g => g.preferredWidth, size)
                                        : ElementValue(rect, e => e.preferredHeight, g => g.preferredHeight, size);
            return Mathf.Max(GetMinSize(rect, axis), preferred);
        }

        public static float GetFlexibleSize(RectTransform rect, int axis)
        {
            return axis == 0 ? ElementValue(rect, e => e.flexibleWidth, g => g.flexibleWidth, 0f)
                             : ElementValue(rect, e => e.flexibleHeight, g => g.flexibleHeight, 0f);
        }
    }

    /// <summary>Runs the layout pass at once: input sizes from the leaves up, then positions from the root down, width before height.</summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            List<LayoutGroup> groups = new List<LayoutGroup>();
            foreach (LayoutGroup g in layoutRoot.GetComponentsInChildren<LayoutGroup>())
                if (g.enabled) groups.Add(g);
            for (int i = groups.Count - 1; i >= 0; i--) groups[i].CalculateLayoutInputHorizontal();
            for (int i = 0; i < groups.Count; i++) groups[i].SetLayoutHorizontal();
            for (int i = groups.Count - 1; i >= 0; i--) groups[i].CalculateLayoutInputVertical();
            for (int i = 0; i < groups.Count; i++) groups[i].SetLayoutVertical();
        }

        /// <summary>Rebuilds at once from the outermost parent that is still inside layout groups.</summary>
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null) return;
            RectTransform root = rect;
            for (RectTransform parent = rect.parent as RectTransform; parent != null && parent.GetComponent<LayoutGroup>() != null;
                 parent = parent.parent as RectTransform)
                root = parent;
            ForceRebuildLayoutImmediate(root);
        }
    }
}
