/*
 * A scroll view that centres one of its CenterViewItem children. At start it gives each item of
 * the content its index. GotoPage moves the content so that item sits in the middle, at once or
 * settling over a few frames; a finished drag settles on the nearest item. A tap on the centred
 * item raises onSelect (see CenterViewItem).
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof (RectTransform))]
    [AddComponentMenu("UI/Center View", 1353)]
    public class CenterView : ScrollRect
    {
        public UnityEvent onSelect = new UnityEvent();

        public float pageDamp = 0.2f;

        int m_centerIndex;
        Vector2 m_end;
        bool m_settle;

        public GameObject CenterItem
        {
            get
            {
                return content.GetChild(m_centerIndex).gameObject;
            }
        }

        protected override void Start()
        {
            base.Start();
            for (int i = 0; i < content.childCount; i++)
            {
                content.GetChild(i).GetComponent<CenterViewItem>().index = i;
            }
        }

        public void GotoPage(int index, bool anim)
        {
            m_centerIndex = index;
            m_end = -((RectTransform)content.GetChild(index)).anchoredPosition;
            m_settle = anim;
            if (!anim)
            {
                SetContentAnchoredPosition(m_end);
            }
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            m_settle = false;
            base.OnBeginDrag(eventData);
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);

            int nearest = 0;
            float best = float.MaxValue;
            for (int i = 0; i < content.childCount; i++)
            {
                float distance = (content.anchoredPosition + ((RectTransform)content.GetChild(i)).anchoredPosition).magnitude;
                if (distance < best)
                {
                    best = distance;
                    nearest = i;
                }
            }
            GotoPage(nearest, true);
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (!m_settle)
                return;

            if ((content.anchoredPosition - m_end).magnitude > 1)
            {
                SetContentAnchoredPosition(Vector2.Lerp(content.anchoredPosition, m_end, pageDamp));
            }
            else
            {
                SetContentAnchoredPosition(m_end);
                m_settle = false;
            }
        }
    }
}
