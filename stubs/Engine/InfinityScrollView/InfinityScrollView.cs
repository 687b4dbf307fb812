// Stands in for OneP's InfinityScrollView plug-in: Setup(count) makes one item per index from
// itemPrefab (no recycling) under the ScrollRect content, lays them out in a row and reloads each
// with its index.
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

        [NonSerialized] List<GameObject> items = new List<GameObject>();

        public void Setup(int count)
        {
            foreach (GameObject go in items)
                if (go != null) DestroyImmediate(go);
            items.Clear();
            if (itemPrefab == null) return;

            ScrollRect scroll = GetComponent<ScrollRect>();
            Transform parent = scroll != null && scroll.content != null ? scroll.content : transform;
            float length = 0;
            for (int i = 0; i < count; i++)
            {
                GameObject go = Instantiate(itemPrefab, parent);
                go.SetActive(true);
                items.Add(go);
                if (parent != transform)
                    length = Place(go.transform as RectTransform, i);
                InfinityBaseItem item = go.GetComponent<InfinityBaseItem>();
                if (item != null) item.Reload(this, i);
            }
            if (parent != transform)
                SetContentLength(parent as RectTransform, length + padding + extraContentLength);
        }

        // Puts item i after the ones before it, from the content's left edge plus padding;
        // returns where the item ends.
        float Place(RectTransform rt, int i)
        {
            if (rt == null) return 0;
            Vector2 size = rt.rect.size;
            rt.anchorMin = new Vector2(0, rt.anchorMin.y);
            rt.anchorMax = new Vector2(0, rt.anchorMax.y);
            rt.sizeDelta = new Vector2(size.x, rt.sizeDelta.y);
            rt.anchoredPosition = new Vector2(padding + i * size.x + size.x * rt.pivot.x, rt.anchoredPosition.y);
            return padding + (i + 1) * size.x;
        }

        // Sizes the content's width when its anchors do not stretch across.
        static void SetContentLength(RectTransform content, float length)
        {
            if (content == null) return;
            Vector2 sd = content.sizeDelta;
            if (content.anchorMin.x == content.anchorMax.x)
                content.sizeDelta = new Vector2(length, sd.y);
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
