// Stands in for UnityEngine.UI scrolling and layout (ScrollRect, layout groups, LayoutElement, ContentSizeFitter, LayoutRebuilder).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler, ICanvasElement
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true, m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] float m_Elasticity = 0.1f;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;
        [SerializeField] float m_ScrollSensitivity = 1.0f;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Vector2 m_Velocity;
        bool m_Dragging;
        Vector2 m_PointerStart, m_ContentStart;

        protected ScrollRect() { }

        /// <summary>A blank prefab's scroll rect holds its rows itself: its content is its own rect.</summary>
        public RectTransform content
        {
            get
            {
                if (m_Content == null && gameObject.m_Placeholder) m_Content = (RectTransform)transform;
                return m_Content;
            }
            set { m_Content = value; }
        }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }
        public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        /// <summary>A blank prefab's scroll rect gets its scrollbar on first use, as the prefab has one.</summary>
        public Scrollbar verticalScrollbar
        {
            get
            {
                if (m_VerticalScrollbar == null && gameObject.m_Placeholder) m_VerticalScrollbar = transform.Find("Scrollbar Vertical").GetComponent<Scrollbar>();
                return m_VerticalScrollbar;
            }
            set { m_VerticalScrollbar = value; }
        }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        protected RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

        /// <summary>Scroll position 0..1 per axis: how far the content's hidden part has been passed (y 1 is the top).</summary>
        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalizedPosition(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalizedPosition(value, 1); } }

        void Bounds(int axis, out float contentMin, out float contentSize, out float viewMin, out float viewSize)
        {
            var vr = viewRect.rect;
            var cr = m_Content.rect;
            var offset = viewRect.InverseTransformPoint(m_Content.TransformPoint(Vector3.zero));
            contentMin = cr.min[axis] + offset[axis];
            contentSize = cr.size[axis];
            viewMin = vr.min[axis];
            viewSize = vr.size[axis];
        }

        float GetNormalized(int axis)
        {
            if (m_Content == null) return 0;
            Bounds(axis, out var cMin, out var cSize, out var vMin, out var vSize);
            if (cSize <= vSize) return vMin > cMin ? 1 : 0;
            return (vMin - cMin) / (cSize - vSize);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            Bounds(axis, out var cMin, out var cSize, out var vMin, out var vSize);
            float hidden = cSize - vSize;
            float newMin = vMin - value * hidden;
            float delta = newMin - cMin;
            if (Mathf.Abs(delta) > 0.01f)
            {
                var p = m_Content.localPosition;
                p[axis] += delta;
                m_Content.localPosition = p;
                m_Velocity[axis] = 0;
                m_OnValueChanged.Invoke(normalizedPosition);
            }
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!m_Horizontal) position.x = m_Content.anchoredPosition.x;
            if (!m_Vertical) position.y = m_Content.anchoredPosition.y;
            if (position != m_Content.anchoredPosition) { m_Content.anchoredPosition = position; m_OnValueChanged.Invoke(normalizedPosition); }
        }

        public virtual void StopMovement() { m_Velocity = Vector2.zero; }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { m_Velocity = Vector2.zero; }
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            m_PointerStart = eventData.position; m_ContentStart = m_Content.anchoredPosition; m_Dragging = true;
        }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            // This adds the raw screen-space pointer delta; Unity first converts the pointer into
            // the view's local space, so canvas scale and camera count, and it gives elastic
            // stretch past the edges.
            SetContentAnchoredPosition(m_ContentStart + (eventData.position - m_PointerStart));
        }
        public virtual void OnEndDrag(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) m_Dragging = false; }
        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null) return;
            var d = data.scrollDelta; d.y *= -1;
            SetContentAnchoredPosition(m_Content.anchoredPosition + d * m_ScrollSensitivity);
        }
        /// <summary>The vertical scrollbar follows the content: its size is the visible part, its value the scroll position.</summary>
        protected virtual void LateUpdate()
        {
            // Only the scrollbar is updated here. Velocity, inertia, elasticity and the movement
            // type's bounds are never applied; Unity's LateUpdate uses them to move and clamp the
            // content.
            if (m_Content == null || m_VerticalScrollbar == null) return;
            Bounds(1, out var cMin, out var cSize, out var vMin, out var vSize);
            m_VerticalScrollbar.size = cSize > 0 ? Mathf.Clamp01(vSize / cSize) : 1;
            m_VerticalScrollbar.value = verticalNormalizedPosition;
        }
        public virtual void Rebuild(CanvasUpdate executing) { }
        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }
    }

    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_MinWidth = -1, m_MinHeight = -1, m_PreferredWidth = -1, m_PreferredHeight = -1, m_FlexibleWidth = -1, m_FlexibleHeight = -1;
        [SerializeField] int m_LayoutPriority = 1;
        protected LayoutElement() { }
        public virtual bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public virtual float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
        public virtual float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public virtual float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
        public virtual float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
        public virtual float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }
        public virtual int layoutPriority { get { return m_LayoutPriority; } set { m_LayoutPriority = value; } }
    }

    [DisallowMultipleComponent]
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        protected LayoutGroup() { }

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; SetDirty(); } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; SetDirty(); } }
        protected RectTransform rectTransform { get { return transform as RectTransform; } }

        protected List<RectTransform> rectChildren
        {
            get
            {
                var l = new List<RectTransform>();
                foreach (Transform t in transform)
                {
                    if (!(t is RectTransform rt) || !t.gameObject.activeInHierarchy) continue;
                    var le = t.gameObject.FindComponent(typeof(LayoutElement)) as LayoutElement;
                    if (le != null && le.isActiveAndEnabled && le.ignoreLayout) continue;
                    l.Add(rt);
                }
                return l;
            }
        }

        public virtual void CalculateLayoutInputHorizontal() { }
        public abstract void CalculateLayoutInputVertical();
        public virtual float minWidth { get { return 0; } }
        public virtual float preferredWidth { get { return 0; } }
        public virtual float flexibleWidth { get { return -1; } }
        public virtual float minHeight { get { return 0; } }
        public virtual float preferredHeight { get { return 0; } }
        public virtual float flexibleHeight { get { return -1; } }
        public virtual int layoutPriority { get { return 0; } }
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        protected void SetDirty() { }
        protected override void OnRectTransformDimensionsChange() { }

        /// <summary>
        /// This reads only a LayoutElement's preferred size and otherwise the current rect size;
        /// Unity's LayoutUtility weighs every ILayoutElement on the object by priority.
        /// </summary>
        protected static float Preferred(RectTransform rt, int axis)
        {
            var le = rt.gameObject.FindComponent(typeof(LayoutElement)) as LayoutElement;
            if (le != null && (axis == 0 ? le.preferredWidth : le.preferredHeight) >= 0) return axis == 0 ? le.preferredWidth : le.preferredHeight;
            return rt.rect.size[axis];
        }

        /// <summary>Places a child at pos from the group's top-left along an axis, with the given size.</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null) return;
            var amin = rect.anchorMin; amin[axis] = axis == 0 ? 0 : 1; rect.anchorMin = amin;
            var amax = rect.anchorMax; amax[axis] = axis == 0 ? 0 : 1; rect.anchorMax = amax;
            var sd = rect.sizeDelta; sd[axis] = size; rect.sizeDelta = sd;
            var ap = rect.anchoredPosition;
            ap[axis] = axis == 0 ? pos + size * rect.pivot[axis] : -pos - size * (1f - rect.pivot[axis]);
            rect.anchoredPosition = ap;
        }

        /// <summary>
        /// Layout runs every frame here; Unity lays out a group only in the canvas rebuild after it
        /// is marked dirty.
        /// </summary>
        protected virtual void Update() { CalculateLayoutInputHorizontal(); SetLayoutHorizontal(); CalculateLayoutInputVertical(); SetLayoutVertical(); }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true, m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true, m_ChildControlHeight = true;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        float m_Total;

        protected float Total(int axis) { return m_Total; }

        /// <summary>Lines the children up along the axis with padding and spacing.</summary>
        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            // childAlignment, flexible sizes and force-expand along the main axis are ignored
            // here; Unity shares the spare space among children by those settings.
            var children = rectChildren;
            bool along = (axis == 1) == isVertical;
            float pos = axis == 0 ? m_Padding.left : m_Padding.top;
            float inner = rectTransform.rect.size[axis] - (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
            foreach (var c in children)
            {
                bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
                float size = control ? Preferred(c, axis) : c.sizeDelta[axis];
                if (along) { SetChildAlongAxis(c, axis, pos, size); pos += size + m_Spacing; }
                else SetChildAlongAxis(c, axis, axis == 0 ? m_Padding.left : m_Padding.top, control && (axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight) ? inner : size);
            }
            if (along) m_Total = pos - (children.Count > 0 ? m_Spacing : 0) + (axis == 0 ? m_Padding.right : m_Padding.bottom);
        }
    }

    [AddComponentMenu("Layout/Horizontal Layout Group", 150)]
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected HorizontalLayoutGroup() { }
        public override void CalculateLayoutInputVertical() { }
        public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, false); }
        public override void SetLayoutVertical() { SetChildrenAlongAxis(1, false); }
        /// <summary>
        /// Reading this moves the children in this stub, while reading preferred sizes in Unity
        /// changes nothing. preferredHeight stays 0 here, where Unity gives the tallest child's
        /// height.
        /// </summary>
        public override float preferredWidth { get { SetChildrenAlongAxis(0, false); return Total(0); } }
    }

    [AddComponentMenu("Layout/Vertical Layout Group", 151)]
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected VerticalLayoutGroup() { }
        public override void CalculateLayoutInputVertical() { }
        public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, true); }
        public override void SetLayoutVertical() { SetChildrenAlongAxis(1, true); }
        /// <summary>
        /// Reading this lays the children out too, as in the horizontal group, and preferredWidth
        /// stays 0 here.
        /// </summary>
        public override float preferredHeight { get { SetChildrenAlongAxis(1, true); return Total(1); } }
    }

    [AddComponentMenu("Layout/Grid Layout Group", 152)]
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }
        [SerializeField] protected Axis m_StartAxis = Axis.Horizontal;
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] protected int m_ConstraintCount = 2;

        protected GridLayoutGroup() { }
        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public Constraint constraint { get { return m_Constraint; } set { m_Constraint = value; } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }

        int Columns(int count)
        {
            if (m_Constraint == Constraint.FixedColumnCount) return m_ConstraintCount;
            if (m_Constraint == Constraint.FixedRowCount) return Mathf.Max(1, Mathf.CeilToInt(count / (float)m_ConstraintCount));
            float w = rectTransform.rect.width - m_Padding.horizontal;
            return Mathf.Max(1, Mathf.FloorToInt((w + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
        }

        public override void CalculateLayoutInputVertical() { }
        public override float preferredWidth { get { int n = rectChildren.Count, c = Math.Min(Columns(n), Math.Max(1, n)); return m_Padding.horizontal + c * m_CellSize.x + (c - 1) * m_Spacing.x; } }
        public override float preferredHeight { get { int n = rectChildren.Count, r = Mathf.CeilToInt(n / (float)Columns(n)); return m_Padding.vertical + r * m_CellSize.y + Math.Max(0, r - 1) * m_Spacing.y; } }

        public override void SetLayoutHorizontal() { Place(0); }
        public override void SetLayoutVertical() { Place(1); }

        /// <summary>
        /// Cells always start from the upper left here and ignore childAlignment; Unity also
        /// honours the start corner and aligns the block within the padded area.
        /// </summary>
        void Place(int axis)
        {
            var children = rectChildren;
            int cols = Columns(children.Count);
            for (int i = 0; i < children.Count; i++)
            {
                int x = i % cols, y = i / cols;
                if (m_StartAxis == Axis.Vertical) { int rows = Mathf.CeilToInt(children.Count / (float)cols); x = i / rows; y = i % rows; }
                if (axis == 0) SetChildAlongAxis(children[i], 0, m_Padding.left + (m_CellSize.x + m_Spacing.x) * x, m_CellSize.x);
                else SetChildAlongAxis(children[i], 1, m_Padding.top + (m_CellSize.y + m_Spacing.y) * y, m_CellSize.y);
            }
        }
    }

    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }
        [SerializeField] protected FitMode m_HorizontalFit, m_VerticalFit;
        protected ContentSizeFitter() { }

        void Fit(int axis, FitMode mode)
        {
            if (mode == FitMode.Unconstrained) return;
            var rt = (RectTransform)transform;
            float size = 0;
            // This skips LayoutElement and takes the largest value of the rest; in Unity's
            // LayoutUtility a LayoutElement with higher priority overrides them.
            foreach (var e in GetComponents<ILayoutElement>())
            {
                if (e is LayoutElement) continue;
                size = Math.Max(size, mode == FitMode.MinSize ? (axis == 0 ? e.minWidth : e.minHeight) : (axis == 0 ? e.preferredWidth : e.preferredHeight));
            }
            rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
        }

        public virtual void SetLayoutHorizontal() { Fit(0, m_HorizontalFit); }
        public virtual void SetLayoutVertical() { Fit(1, m_VerticalFit); }
        /// <summary>
        /// This fits every frame rather than during the canvas layout rebuild.
        /// </summary>
        protected virtual void LateUpdate() { SetLayoutHorizontal(); SetLayoutVertical(); }
    }

    public class LayoutRebuilder
    {
        /// <summary>
        /// This does nothing here; Unity queues the rect's layout for the next rebuild, while this
        /// stub relies on the per-frame updates of the groups and fitters.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
