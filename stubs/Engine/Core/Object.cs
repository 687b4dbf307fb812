// Stand-in for the Unity engine: UnityEngine.Object (Unity's null semantics for destroyed
// objects, Destroy, Instantiate) and GameObject (components, activation, Find, SendMessage).
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextID;

        [NonSerialized] string m_Name;
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] int m_InstanceID;

        public Object() { m_InstanceID = Interlocked.Increment(ref s_NextID); }

        public virtual string name { get => m_Name; set => m_Name = value; }

        // A destroyed object compares equal to null and is false in `if (obj)`, as in Unity.
        internal static bool IsNull(Object o) => o is null || o.m_Destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !IsNull(exists);

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }
        public override int GetHashCode() => m_InstanceID;
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj, float t = 0f) => Scene.QueueDestroy(obj, t);
        public static void DestroyImmediate(Object obj) => Scene.DestroyNow(obj);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent);
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal readonly RectTransform m_Transform;
        [NonSerialized] internal bool m_Active = true;
        [NonSerialized] internal bool m_IsAsset;      // set on the root of a prefab given to StandIn.AddAsset
        [NonSerialized] internal bool m_Destroying;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool sceneRoot)
        {
            this.name = name;
            m_Transform = new RectTransform();
            Attach(m_Transform);
            if (sceneRoot) Scene.roots.Add(this);
        }

        // Every transform is a RectTransform, and it is always the first component.
        public Transform transform => m_Transform;

        public bool activeSelf => m_Active;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t is not null; t = t.m_Parent)
                    if (!t.gameObject.m_Active) return false;
                return true;
            }
        }

        // Active, alive and not part of an asset: the objects the lifecycle runs on.
        internal bool ActiveInScene => !m_Destroyed && activeInHierarchy && !m_Transform.root.gameObject.m_IsAsset;

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool was = ActiveInScene;
            m_Active = value;
            Scene.ActivationChanged(this, was);
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Scene.behaviours.Add(mb);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType)) return m_Transform;
            var c = (Component)Activator.CreateInstance(componentType, true);
            // Copied onto itself: as Unity's serializer, a new component has no null serialized
            // arrays, lists or [Serializable] class fields (a Page's onPageChange event, say).
            Cloner.CopyFields(c, c, new Dictionary<object, object>(), 0);
            Attach(c);
            if (c is MonoBehaviour mb && ActiveInScene) Scene.Awaken(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(m_Transform, includeInactive || activeInHierarchy, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, bool active, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !(active && t.gameObject.m_Active)) return;
            foreach (Component c in t.gameObject.components)
                if (c is T found) list.Add(found);
            foreach (Transform child in t.m_Children) Collect(child, true, includeInactive, list);
        }

        /// <summary>
        /// Walks every ancestor whatever its active state, while Unity's GetComponentInParent by
        /// default skips inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t is not null; t = t.m_Parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value) => Scene.SendMessage(this, methodName, value);

        // "/Canvas/GamePanel" or "Canvas/GamePanel" is a path from the scene roots; a plain name
        // finds the first active scene object with that name anywhere.
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
                return Scene.FindPath(name.TrimStart('/'), true)?.gameObject;
            foreach (GameObject root in Scene.roots.ToArray())
            {
                Transform found = FindActive(root.m_Transform, name);
                if (found is not null) return found.gameObject;
            }
            return null;
        }

        static Transform FindActive(Transform t, string name)
        {
            if (!t.gameObject.m_Active) return null;
            if (t.gameObject.name == name) return t;
            foreach (Transform child in t.m_Children)
            {
                Transform found = FindActive(child, name);
                if (found is not null) return found;
            }
            return null;
        }
    }
}
