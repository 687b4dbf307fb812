/*
 * Handles taps on an item inside a parent CenterView, either moving the view to this item or
 * firing the view's onSelect. Taps with more than one finger down are ignored. CompareTo orders
 * items by their index.
 */
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
    [RequireComponent(typeof (RectTransform))]
    [AddComponentMenu("UI/Center View Item", 1351)]
    public class CenterViewItem : MonoBehaviour, IPointerClickHandler, IComparable
	{
        protected internal int index = 0;

        [HideInInspector]
        public bool clickToCenter = false;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (Input.touchCount > 1)
                return;
            CenterView cv = GetComponentInParent<CenterView>();
            // When clickToCenter is set, a tap on an item that is not centred asks the view to go
            // to its index, and a tap on the centred item selects it. When it is not set, only the
            // centred item reacts.
            if (clickToCenter)
            {
                if (cv.CenterItem.GetComponent<CenterViewItem>().index != index)
                {
                    cv.GotoPage(index, true);
                    return;
                }
                else
                {
                    cv.onSelect.Invoke();
                    return;
                }
            }
            else
            {
                if (cv.CenterItem.GetComponent<CenterViewItem>().index == index)
                {
                    cv.onSelect.Invoke();
                    return;
                }
            }
        }

        //按 index 排序
        public int CompareTo(object other)
        {
            CenterViewItem another = other as CenterViewItem;
            // Items sort in ascending index order; for example, index 3 against index 1 returns 1.
            if (index > another.index)
            {
                return 1;
            }
            else if (index < another.index)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
	}

}
