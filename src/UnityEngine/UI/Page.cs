/*
 * Turns a ScrollRect into an endless pager built on five recycled child slots of content. Slot 2
 * is the resting position, and m_currentPage is the logical page, which wraps modulo totalPage. A
 * finished drag moves one slot either way, and GotoPage sets the target and starts the settle
 * animation in LateUpdate. When a move ends, Render snaps content back to slot 2 and
 * sends each slot its logical page through onPageViewRender. This keeps the paging endless with
 * only five slots. A new drag during the animation calls RenderBreakOff, which jumps straight to
 * the recentred state first.
 */
using System;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
	[RequireComponent(typeof (RectTransform))]
	[AddComponentMenu("UI/Page", 1350)]
	public class Page : ScrollRect, IPointerUpHandler, IPointerExitHandler, IPage
	{
		/// <summary>
		/// m_end is the content position the animation moves toward. m_backup is the recentred
		/// position that RenderBreakOff jumps to.
		/// </summary>
		private Vector2 m_end = Vector2.zero;
		private Vector2 m_backup = Vector2.zero;

        private float m_dragTime;

        /// <summary>
        /// This is the slot index currently shown, from 0 to 4, and it starts at the centre slot.
        /// </summary>
        int m_currentRealPage = 2;
        public int totalPage;

        int m_currentPage;
        int m_totalRealPage;

        /// <summary>
        /// This is true while the settle animation runs in LateUpdate.
        /// </summary>
        bool _enableUpdate;
        float _totalTime;
        float _accTime;
        bool m_drag;
        Vector2 m_contentPos = Vector2.zero;

        PointerEventData m_dragEventData;

        public PageIndicator pageIndicator;

        public bool autoInit = false;

        public float pageDamp = 0.2f;
        public bool dragEnableOutSide = true;

        [Serializable]
        public class PageViewRenderEvent : UnityEvent<bool, Transform, int> { }
        [SerializeField]
        public PageViewRenderEvent onPageViewRender = new PageViewRenderEvent();

        public UnityEvent onScrollOver;
        public UnityEvent onPageChange;

        public int currentPage
        {
            get
            {
                return m_currentPage;
            }
        }

		public void ShowPage(int index){
			GotoPage(index);
		}

		/// <summary>
		/// This runs only in the PostLayout pass, so while playing with autoInit set, Init is
		/// called again with the same page count on every post-layout rebuild.
		/// </summary>
		public override void Rebuild(CanvasUpdate executing)
		{
			if (executing != CanvasUpdate.PostLayout)
				return;

			base.Rebuild(executing);

			if (Application.isPlaying && autoInit) {
				Init (totalPage);
			}
		}

        public Page Init(int page = 0)
        {
            // This pivot makes the negated anchoredPosition of a slot equal the content position
            // that shows that slot.
            if (horizontal)
                content.pivot = new Vector2(0, 0.5f);
            else if (vertical)
                content.pivot = new Vector2(0.5f, 1f);

            totalPage = page;
            // Slots are counted from 0, so the expected five children give a last slot index of 4.
            m_totalRealPage = content.childCount - 1;
            if (m_totalRealPage!=4)
            {
                Debug.LogError("totalRealPage must be 5!");
            }

            Render();


            if (pageIndicator != null)
            {
                pageIndicator.iPage = this;
                pageIndicator.Build(totalPage);
            }

            return this;
        }

        private bool m_isIn;

        /// <summary>
        /// A multi-touch, a non-left button, or a missing or non-raycast Graphic cancels the drag
        /// start. Otherwise any running animation is cut short and the start position and time are
        /// recorded for OnEndDrag.
        /// </summary>
        public override void OnBeginDrag(PointerEventData eventData)
        {
            if (Input.touchCount > 1)
                return;
			Graphic g = GetComponent<Graphic> ();
			if (g == null || !g.raycastTarget)
				return;
			if (eventData.button != PointerEventData.InputButton.Left) return;

            m_drag = true;
            if (_enableUpdate)
            {
                RenderBreakOff();
            }
            m_isIn = true;

            m_contentPos = content.anchoredPosition;
            m_dragTime = Time.realtimeSinceStartup;
            base.OnBeginDrag(eventData);
        }

        public override void OnDrag(PointerEventData eventData)
        {
            if (Input.touchCount > 1)
                return;

            // m_isIn is set on drag start and cleared on pointer exit, so with dragEnableOutSide
            // off the content stops following once the pointer leaves.
            if (!dragEnableOutSide && !m_isIn)
                return;

            m_dragEventData = eventData;

			Graphic g = GetComponent<Graphic> ();
			if (g != null && g.raycastTarget)
				base.OnDrag(eventData);
        }

        /// <summary>
        /// Losing focus ends any drag in progress using the last drag event, so the pager still
        /// settles on a page.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus)
            {
                m_isIn = false;
                if (m_dragEventData!=null)
                {
                    OnEndDrag(m_dragEventData);
                }
            }
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
			Graphic g = GetComponent<Graphic> ();
			if (g == null || !g.raycastTarget)
				return;
			if (eventData.button != PointerEventData.InputButton.Left) return;

            // The m_drag guard makes OnEndDrag act once, even when both OnPointerUp and the drag
            // end call it.
            if (!m_drag)
                return;
            m_drag = false;
            _enableUpdate = true;
            base.OnEndDrag(eventData);
            //我们完全可以自己来填写CALLBACK的实现  渲染
            if (onPageViewRender != null)
            {

                for (int i = 0; i < 5; ++i)
                {
                    // Neighbour slots get pages wrapped one way around; for example, with
                    // totalPage 10 and m_currentPage 0, slots 0 to 4 get pages 8, 9, 0, 1, 2.
                    int page = m_currentPage - 2 + i;
                    if (page < 0)
                        page = totalPage + page;
                    else if (page >= totalPage)
                        page -= totalPage;

                    onPageViewRender.Invoke(true, content.GetChild(i), page);
                }
            }

            float distance = horizontal ? Mathf.Abs(eventData.pressPosition.x - eventData.position.x)
                                        : Mathf.Abs(eventData.pressPosition.y - eventData.position.y);

            // A release within 0.2 seconds after moving more than 50 units counts as a flick and
            // pages by direction. Otherwise, the content must have moved more than half the
            // viewport to change page.
            if (Time.realtimeSinceStartup - m_dragTime < 0.2f && distance > 50)
            {
                //click
                if (horizontal)
                {
                    // A horizontal swipe to the right goes back a page. A vertical swipe upward,
                    // with screen y rising, goes forward.
                    if (eventData.position.x - eventData.pressPosition.x >= 0.5f)
                    {
                        PrevPage();
                    }
                    else if (eventData.position.x - eventData.pressPosition.x <= -0.5f)
                    {
                        NextPage();
                    }
                }
                else if (vertical)
                {
                    if (eventData.position.y - eventData.pressPosition.y >= 0.5f)
                    {
                        NextPage();
                    }
                    else if (eventData.position.y - eventData.pressPosition.y <= -0.5f)
                    {
                        PrevPage();
                    }
                }
            }
            else
            {
                //drag
                if (horizontal)
                {
                    if (content.anchoredPosition.x - m_contentPos.x > viewRect.sizeDelta.x / 2)
                    {
                        PrevPage();
                    }
                    else if (content.anchoredPosition.x - m_contentPos.x < -viewRect.sizeDelta.x / 2)
                    {
                        NextPage();
                    }
                }
                else if (vertical)
                {
                    if (content.anchoredPosition.y - m_contentPos.y > viewRect.sizeDelta.y / 2)
                    {
                        NextPage();
                    }
                    else if (content.anchoredPosition.y - m_contentPos.y < -viewRect.sizeDelta.y / 2)
                    {
                        PrevPage();
                    }
                }
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            m_isIn = false;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Releasing the pointer is handled as a drag end.
            OnEndDrag(eventData);
        }

        /// <summary>
        /// Scroll-wheel input is ignored, so only drags move the pages.
        /// </summary>
        public override void OnScroll(PointerEventData data)
        {
        }

        protected override void LateUpdate()
        {
            if (m_drag)
            {
                base.LateUpdate();
                return;
            }

            if (!_enableUpdate)
                return;

            _accTime += Time.deltaTime;

            if (horizontal)
            {
                if (_accTime < _totalTime)
                {
					// The current position, the target and the elapsed fraction go to
					// Util.easeOutQuad each frame. Once the time runs out, Render recentres the
					// slots.
					Vector2 pos = new Vector2(Util.easeOutQuad(content.anchoredPosition.x, m_end.x,_accTime/_totalTime), content.anchoredPosition.y);
					SetContentAnchoredPosition (pos);
                }
                else
                {
                    //render
                    Render();
                    _enableUpdate = false;
                    onScrollOver.Invoke();
                }
            }
            else if (vertical)
            {
                //弹性
                if (Mathf.Abs(content.anchoredPosition.y - m_end.y) > 1)
                {
                    // Vertical moves approach m_end by the pageDamp fraction each frame until
                    // within 1 unit, then snap, and Render recentres the slots.
                    Vector2 pos = Vector2.Lerp(content.anchoredPosition, m_end, pageDamp);
					SetContentAnchoredPosition (pos);
                }
                else
                {
					SetContentAnchoredPosition (m_end);
                    Render();
                    _enableUpdate = false;
                    onScrollOver.Invoke();
                }
            }
        }

        protected void RenderBreakOff()
        {
			// When slots are spaced one width apart, m_backup equals the centre slot's position.
			// The view then shows slot 2 already rendered with the new logical page.
			SetContentAnchoredPosition (m_backup);

            m_currentRealPage = 2;
            if (onPageViewRender != null)
            {
                //渲染
                for (int i = 0; i < 5; ++i)
                {
                    if (i == 2)
                        continue;

                    int page = m_currentPage - 2 + i;
                    if (page < 0)
                        page = totalPage + page;
                    else if (page >= totalPage)
                        page -= totalPage;

                    onPageViewRender.Invoke(false, content.GetChild(i), page);
                }

                // The centre slot is rendered last with the current page.
                onPageViewRender.Invoke(false, content.GetChild(2), m_currentPage);
            }
        }

        public void Render()
        {
            // This snaps content to slot 2 and refills the four outer slots with the pages around
            // m_currentPage.
            Vector2 pos = -((RectTransform)content.GetChild(2)).anchoredPosition;

			SetContentAnchoredPosition (pos);
            m_currentRealPage = 2;
            if (onPageViewRender != null)
            {
                //渲染
                for (int i = 0; i < 5; ++i)
                {
                    if (i == 2)
                        continue;

                    int page = m_currentPage - 2 + i;
                    if (page < 0)
                        page = totalPage + page;
                    else if (page >= totalPage)
                        page -= totalPage;

                    onPageViewRender.Invoke(false, content.GetChild(i), page);
                }

                onPageViewRender.Invoke(false, content.GetChild(2), m_currentPage);
            }
        }

        public bool HasNextPage()
        {
            return m_currentRealPage < m_totalRealPage;
        }

        public bool HasPrevPage()
        {
            return m_currentRealPage > 0;
        }

        public void NextPage()
        {
            if (HasNextPage())
            {


                // The logical page wraps; for example, with totalPage 10, page 9 goes to 0.
                m_currentPage++;
                if(m_currentPage == totalPage)
                {
                    m_currentPage = 0;
                }

                GotoPage(m_currentRealPage + 1);
            }
            
        }

        public void PrevPage()
        {
            if (HasPrevPage())
            {
                m_currentPage--;
                if(m_currentPage<0)
                {
                    m_currentPage = totalPage-1;
                }
                GotoPage(m_currentRealPage - 1);
            }

        }

        /// <summary>
        /// pageIndex is a slot index from 0 to 4, not a logical page. A call naming the slot
        /// already shown does nothing.
        /// </summary>
        public void GotoPage(int pageIndex, bool anim=true)
        {
            m_drag = false;
            if (m_currentRealPage != pageIndex)
            {
                m_end = -((RectTransform)content.GetChild(pageIndex)).anchoredPosition;
                float sizeDeltaX = ((RectTransform)content.GetChild(pageIndex)).sizeDelta.x;
                // This stores the position one slot back toward the centre, which is where
                // RenderBreakOff lands if a drag interrupts the move.
                if (m_currentRealPage < pageIndex)
                    m_backup = new Vector2(m_end.x + sizeDeltaX, m_end.y);
                else
                    m_backup = new Vector2(m_end.x - sizeDeltaX, m_end.y);

                m_currentRealPage = pageIndex;
                _enableUpdate = true;

                // Duration grows with distance; for example, a distance of 1125 gives 1.3 seconds
                // and 562.5 gives 0.65 seconds.
                _totalTime = Mathf.Abs(content.anchoredPosition.x - m_end.x) / 1125f * 1.3f;
                _accTime = 0;
                onPageChange.Invoke();
                if (pageIndicator)
                {
                    pageIndicator.ShowPage(m_currentPage);
                }


                // Without animation, content snaps to the target after onPageChange and the
                // indicator have already been told, and Render recentres the slots at once.
                if (!anim)
                {
                    _enableUpdate = false;

					SetContentAnchoredPosition (m_end);
                    Render();
                }
            }
        }

        public void JumpToPage(int pageIndex, bool anim = true)
        {
            m_drag = false;
            // This sets the logical page directly. With anim on, the re-render waits for
            // LateUpdate's Render once the timer has run out, and with anim off it renders at
            // once.
            if (m_currentPage!=pageIndex)
            {
                m_currentPage = pageIndex;

                _enableUpdate = true;
                if (pageIndicator)
                {
                    pageIndicator.ShowPage(m_currentPage);
                }

                if (!anim)
                {
                    _enableUpdate = false;
                    Render();
                   
                }
            }
        }
        /// <summary>
        /// Reports true while a drag or a settle animation is in progress.
        /// </summary>
        public bool IsDrag()
        {
            if (m_drag)
                return m_drag;
            else
                return _enableUpdate;
        }
    }

}
