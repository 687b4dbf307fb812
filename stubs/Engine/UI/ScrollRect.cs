// Stands in for Unity UI's ScrollRect: dragging moves the content with the pointer on the enabled
// axes. No inertia, elasticity, clamping, scroll wheel or scrollbars.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's ScrollRect, no onValueChanged event is raised when the content moves.
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform m_Content;
        public RectTransform m_Viewport;
        public bool m_Horizontal = true;
        public bool m_Vertical = true;

        [NonSerialized] bool m_Dragging;
        [NonSerialized] Vector2 m_PointerStartCursor;
        [NonSerialized] Vector2 m_ContentStartPosition;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }

        protected RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : transform as RectTransform; }
        }

        // Moves the content so that 0 puts its left edge on the view's left edge, 1 its right edge
        // on the view's right edge. Unity's formula: the content's left edge goes to
        // viewMin - value * (contentWidth - viewWidth).
        public float horizontalNormalizedPosition
        {
            // Only a setter here. Unity's ScrollRect also reads this value back and has
            // verticalNormalizedPosition, which this stub lacks.
            set
            {
                RectTransform view = viewRect;
                if (m_Content == null || view == null) return;
                Rect c = m_Content.rect;
                Vector3 s = m_Content.localScale;
                Vector3 p = m_Content.localPosition;
                float min = p.x + c.xMin * s.x;
                float size = c.width * s.x;
                float scale = 1f;
                for (Transform t = m_Content.parent; t != null && t != view; t = t.parent)
                {
                    float ts = t.localScale.x;
                    min = min * ts + t.localPosition.x;
                    size *= ts;
                    scale *= ts;
                }
                Rect v = view.rect;
                float delta = (v.xMin - value * (size - v.width) - min) / (scale != 0 ? scale : 1f);
                if (Mathf.Abs(delta) <= 0.01f) return;
                Vector2 a = m_Content.anchoredPosition;
                a.x += delta;
                m_Content.anchoredPosition = a;
            }
        }

        public override bool IsActive() { return base.IsActive() && m_Content != null; }

        // Nothing moves on its own, so there is nothing to stop.
        public virtual void StopMovement() { }

        public virtual void Rebuild(CanvasUpdate executing) { }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            m_PointerStartCursor = eventData.position;
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            // The delta is in raw pointer units, so the content moves pixel for pixel. Unity first
            // converts the pointer into the view rect's local space, which takes the canvas scale
            // into account.
            Vector2 d = eventData.position - m_PointerStartCursor;
            SetContentAnchoredPosition(new Vector2(m_ContentStartPosition.x + d.x, m_ContentStartPosition.y + d.y));
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        public virtual void OnScroll(PointerEventData data) { }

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

        protected virtual void LateUpdate() { }
    }
}
