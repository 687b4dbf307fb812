// Stands in for OneP's InfinityScrollView plug-in: Setup(count) makes one item per index from
// itemPrefab (no recycling) under the ScrollRect content, lays them out in a row (or column for a
// vertical-only ScrollRect) and reloads each with its index.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace OneP.InfinityScrollView
{
    public class InfinityScrollView : MonoBehaviour
    {
        public GameObject itemPrefab;
        public float extraContentLength;
        public float padding;

        [NonSerialized] List<GameObject> items;

        // Stand-in only: the items made by the last Setup, in index order.
        public List<GameObject> Items { get { return items ?? (items = new List<GameObject>()); } }

        public void Setup(int count)
        {
            foreach (GameObject go in Items)
                if (go != null) DestroyImmediate(go);
            Items.Clear();
            if (itemPrefab == null) return;

            ScrollRect scroll = GetComponent<ScrollRect>();
            Transform parent = scroll != null && scroll.content != null ? scroll.content : transform;
            bool horizontal = scroll == null || scroll.horizontal || !scroll.vertical;
            float length = 0;
            for (int i = 0; i < count; i++)
            {
                GameObject go = Instantiate(itemPrefab, parent);
                go.SetActive(true);
                Items.Add(go);
                if (scroll != null && parent != transform)
                    length = Place(go.transform as RectTransform, i, horizontal);
                InfinityBaseItem item = go.GetComponent<InfinityBaseItem>();
                if (item != null) item.Reload(this, i);
            }
            if (scroll != null && parent != transform)
                SetContentLength(parent as RectTransform, length + padding + extraContentLength, horizontal);
        }

        // Puts item i after the ones before it, from the content's start edge plus padding;
        // returns where the item ends.
        float Place(RectTransform rt, int i, bool horizontal)
        {
            if (rt == null) return 0;
            Vector2 size = rt.rect.size;
            if (horizontal)
            {
                rt.anchorMin = new Vector2(0, rt.anchorMin.y);
                rt.anchorMax = new Vector2(0, rt.anchorMax.y);
                rt.sizeDelta = new Vector2(size.x, rt.sizeDelta.y);
                rt.anchoredPosition = new Vector2(padding + i * size.x + size.x * rt.pivot.x, rt.anchoredPosition.y);
                return padding + (i + 1) * size.x;
            }
            rt.anchorMin = new Vector2(rt.anchorMin.x, 1);
            rt.anchorMax = new Vector2(rt.anchorMax.x, 1);
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, size.y);
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, -(padding + i * size.y + size.y * (1 - rt.pivot.y)));
            return padding + (i + 1) * size.y;
        }

        // Sizes the content along the scroll axis when its anchors do not stretch on that axis.
        static void SetContentLength(RectTransform content, float length, bool horizontal)
        {
            if (content == null) return;
            Vector2 sd = content.sizeDelta;
            if (horizontal && content.anchorMin.x == content.anchorMax.x)
                content.sizeDelta = new Vector2(length, sd.y);
            else if (!horizontal && content.anchorMin.y == content.anchorMax.y)
                content.sizeDelta = new Vector2(sd.x, length);
        }
    }

    public class InfinityBaseItem : MonoBehaviour
    {
        public int Index { get; private set; }

        public virtual void Reload(InfinityScrollView _infinity, int _index)
        {
            Index = _index;
        }
    }
}
