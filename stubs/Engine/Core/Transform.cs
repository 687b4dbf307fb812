// Stand-in for the Unity engine: Transform, RectTransform and RectTransformUtility. Positions and
// scales compose down the hierarchy without rotation; anchors and offsets are only kept values
// (there is no layout engine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent => m_Parent;

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_Parent is not null) t = t.m_Parent;
                return t;
            }
        }

        /// <summary>
        /// Keeps localPosition, so the world position moves; Unity's SetParent keeps the world
        /// position by default.
        /// </summary>
        public void SetParent(Transform p) => Scene.Reparent(this, p);

        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t is not null; t = t.m_Parent)
                if (ReferenceEquals(t, p)) return true;
            return false;
        }

        public void SetSiblingIndex(int index)
        {
            if (m_Parent is not null) Move(m_Parent.m_Children, this, index);
            else if (Scene.roots.Contains(gameObject)) Move(Scene.roots, gameObject, index);
        }

        static void Move<T>(List<T> list, T item, int index)
        {
            list.Remove(item);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), item);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        // A snapshot, so the loop body may change the child list.
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        // "a/b/c" below this transform, or "/Root/a/b" from the scene's root objects.
        public Transform Find(string n)
        {
            if (n == null) return null;
            if (n.StartsWith("/")) return Scene.FindPath(n.Substring(1), false);
            return FindPath(this, n.Split('/'), 0, false);
        }

        internal static Transform FindPath(Transform t, string[] parts, int i, bool activeOnly)
        {
            if (activeOnly && !t.gameObject.m_Active) return null;
            if (i == parts.Length) return t;
            if (parts[i].Length == 0) return FindPath(t, parts, i + 1, activeOnly);
            foreach (Transform child in t.m_Children)
            {
                if (child.name != parts[i]) continue;
                Transform found = FindPath(child, parts, i + 1, activeOnly);
                if (found is not null) return found;
            }
            return null;
        }

        public Vector3 lossyScale =>
            m_Parent is null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);

        /// <summary>
        /// Composes parent offset and scale only; Unity also applies each parent's rotation to
        /// position and lossyScale.
        /// </summary>
        public Vector3 position
        {
            get => m_Parent is null ? localPosition : m_Parent.position + Vector3.Scale(m_Parent.lossyScale, localPosition);
            set
            {
                if (m_Parent is null) { localPosition = value; return; }
                Vector3 s = m_Parent.lossyScale, d = value - m_Parent.position;
                localPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }

        internal static float Div(float a, float b) => b == 0f ? 0f : a / b;
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// These are plain stored values here; in Unity, setting the offsets changes
        /// anchoredPosition and sizeDelta.
        /// </summary>
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector3 anchoredPosition3D
        {
            get => localPosition;
            set => localPosition = value;
        }

        // The sizeDelta placed by the pivot, in local space.
        public Rect rect
        {
            // Unity adds the parent's size times (anchorMax - anchorMin) to sizeDelta; this stub
            // uses sizeDelta alone, so the two agree only when the anchors coincide.
            get
            {
                Vector2 size = sizeDelta, p = pivot;
                return new Rect(-p.x * size.x, -p.y * size.y, size.x, size.y);
            }
        }
    }

    public static class RectTransformUtility
    {
        // Inverts the position composition; the camera is ignored.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 pos = rect.position, scale = rect.lossyScale;
            if (scale.x == 0f || scale.y == 0f)
            {
                localPoint = Vector2.zero;
                return false;
            }
            localPoint = new Vector2((screenPoint.x - pos.x) / scale.x, (screenPoint.y - pos.y) / scale.y);
            return true;
        }
    }
}
