// Stands in for Unity UI's ScrollRect: dragging moves the content with the pointer on the enabled
// axes. No inertia, elasticity, clamping or scrollbars.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler,
        IEndDragHandler, IScrollHandler, ICanvasElement
    {
        public RectTransform m_Content;
        public RectTransform m_Viewport;
        public bool m_Horizontal = true;
        public bool m_Vertical = true;
        public bool m_Inertia = true;
        public float m_ScrollSensitivity = 1f;

        [NonSerialized] bool m_Dragging;
        [NonSerialized] Vector2 m_PointerStartCursor;
        [NonSerialized] Vector2 m_ContentStartPosition;
        [NonSerialized] Vector2 m_PrevPosition;
        [NonSerialized] Vector2 m_Velocity;
        [NonSerialized] float m_HorizontalNormalized;
        [NonSerialized] float m_VerticalNormalized;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        protected RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : transform as RectTransform; }
        }

        // The last values set; setting one moves the content so that, for example, 0 puts the
        // content's left (bottom) edge on the view's left (bottom) edge.
        public float horizontalNormalizedPosition
        {
            get { return m_HorizontalNormalized; }
            set { m_HorizontalNormalized = value; SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalized; }
            set { m_VerticalNormalized = value; SetNormalizedPosition(value, 1); }
        }

        public override bool IsActive() { return base.IsActive() && m_Content != null; }

        public virtual void StopMovement() { m_Velocity = Vector2.zero; }

        public virtual void Rebuild(CanvasUpdate executing) { }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            m_PointerStartCursor = eventData.position;
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_PrevPosition = m_ContentStartPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            Vector2 d = eventData.position - m_PointerStartCursor;
            SetContentAnchoredPosition(new Vector2(m_ContentStartPosition.x + d.x, m_ContentStartPosition.y + d.y));
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive()) return;
            Vector2 delta = data.scrollDelta;
            delta.y *= -1;
            if (vertical && !horizontal)
            {
                if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x;
                delta.x = 0;
            }
            if (horizontal && !vertical)
            {
                if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y;
                delta.y = 0;
            }
            Vector2 pos = m_Content.anchoredPosition;
            SetContentAnchoredPosition(new Vector2(pos.x + delta.x * m_ScrollSensitivity, pos.y + delta.y * m_ScrollSensitivity));
        }

        // Only the enabled axes change.
        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (m_Content == null) return;
            Vector2 current = m_Content.anchoredPosition;
            if (!m_Horizontal) position.x = current.x;
            if (!m_Vertical) position.y = current.y;
            if (position.x != current.x || position.y != current.y)
                m_Content.anchoredPosition = position;
        }

        // Tracks the drag velocity; once the drag ends the content stays where it is.
        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            Vector2 pos = m_Content.anchoredPosition;
            float dt = Time.deltaTime;
            if (m_Dragging && m_Inertia && dt > 0)
                m_Velocity = new Vector2((pos.x - m_PrevPosition.x) / dt, (pos.y - m_PrevPosition.y) / dt);
            else if (!m_Dragging)
                m_Velocity = Vector2.zero;
            m_PrevPosition = pos;
        }

        // Unity's formula: the content's min edge goes to viewMin - value * (contentSize - viewSize).
        void SetNormalizedPosition(float value, int axis)
        {
            RectTransform view = viewRect;
            if (m_Content == null || view == null) return;
            Rect c = m_Content.rect;
            Vector3 s = m_Content.localScale;
            Vector3 p = m_Content.localPosition;
            float min = axis == 0 ? p.x + c.xMin * s.x : p.y + c.yMin * s.y;
            float size = axis == 0 ? c.width * s.x : c.height * s.y;
            float scale = 1f;
            for (Transform t = m_Content.parent; t != null && t != view; t = t.parent)
            {
                float ts = axis == 0 ? t.localScale.x : t.localScale.y;
                min = min * ts + (axis == 0 ? t.localPosition.x : t.localPosition.y);
                size *= ts;
                scale *= ts;
            }
            Rect v = view.rect;
            float viewMin = axis == 0 ? v.xMin : v.yMin;
            float viewSize = axis == 0 ? v.width : v.height;
            float delta = (viewMin - value * (size - viewSize) - min) / (scale != 0 ? scale : 1f);
            if (Mathf.Abs(delta) <= 0.01f) return;
            Vector2 a = m_Content.anchoredPosition;
            if (axis == 0) a.x += delta; else a.y += delta;
            m_Content.anchoredPosition = a;
        }
    }
}
