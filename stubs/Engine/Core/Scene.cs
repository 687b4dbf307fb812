// Stand-in for the Unity engine: the scene and its frame loop. Keeps the root objects, every live
// MonoBehaviour, pending Destroy calls, Invokes and coroutines, and runs the Unity lifecycle
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy) by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Scene
    {
        internal const double Eps = 1e-5;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static long s_Sequence;

        sealed class Invocation
        {
            public MonoBehaviour owner;
            public string name;
            public MethodInfo method;
            public double due;
            public long sequence;
        }

        // A method by name and parameter count, public or not, declared anywhere up the hierarchy.
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            string key = type.AssemblyQualifiedName + ":" + name + ":" + paramCount;
            if (methods.TryGetValue(key, out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == paramCount) { found = m; break; }
            methods[key] = found;
            return found;
        }

        // Calls a method; an exception is logged and play goes on, as in Unity.
        internal static void Call(object target, MethodInfo m, object[] args)
        {
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Message(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 0);
            if (m == null) return;
            Call(mb, m, null);
        }

        internal static void SendMessage(GameObject go, string methodName, object value)
        {
            if (!go.activeInHierarchy) return;
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                Type t = mb.GetType();
                MethodInfo m = FindMethod(t, methodName, 1) ?? FindMethod(t, methodName, 0);
                if (m == null) continue;
                received = true;
                Call(mb, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal static List<GameObject> Hierarchy(GameObject root)
        {
            var list = new List<GameObject>();
            Collect(root.m_Transform, list);
            return list;
        }

        static void Collect(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform child in t.m_Children) Collect(child, list);
        }

        internal static Transform FindPath(string path, bool activeOnly)
        {
            string[] parts = path.Split('/');
            foreach (GameObject root in roots.ToArray())
            {
                if (root.name != parts[0]) continue;
                Transform found = Transform.FindPath(root.m_Transform, parts, 1, activeOnly);
                if (found is not null) return found;
            }
            return null;
        }

        internal static void Reparent(Transform t, Transform p)
        {
            GameObject go = t.gameObject;
            if (ReferenceEquals(t.m_Parent, p) || go.m_Destroyed) return;
            if (p is not null && p.IsChildOf(t))
            {
                Debug.LogError("Cannot make " + go.name + " a child of itself.");
                return;
            }
            bool was = go.ActiveInScene;
            if (t.m_Parent is null) roots.Remove(go); else t.m_Parent.m_Children.Remove(t);
            t.m_Parent = p;
            if (p is not null) p.m_Children.Add(t);
            else if (!go.m_IsAsset) roots.Add(go);
            ActivationChanged(go, was);
        }

        internal static void ActivationChanged(GameObject go, bool was)
        {
            bool now = go.ActiveInScene;
            if (!was && now) Activate(go);
            else if (was && !now) Deactivate(go);
        }

        // Awake (once) and OnEnable for a behaviour on an object active in the scene.
        internal static void Awaken(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || !mb.gameObject.ActiveInScene) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Message(mb, "Awake");
            }
            if (mb.enabled && !mb.m_OnEnabled && !mb.m_Destroyed && mb.gameObject.ActiveInScene)
            {
                mb.m_OnEnabled = true;
                Message(mb, "OnEnable");
            }
        }

        internal static void Activate(GameObject root)
        {
            foreach (GameObject go in Hierarchy(root))
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb) Awaken(mb);
        }

        static void Deactivate(GameObject root)
        {
            foreach (GameObject go in Hierarchy(root))
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        Disable(mb);
                        StopCoroutines(mb, co => true);
                    }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_OnEnabled) return;
            mb.m_OnEnabled = false;
            Message(mb, "OnDisable");
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.gameObject is null) return;
            if (!mb.enabled) Disable(mb);
            else if (mb.m_Awoken) Awaken(mb);
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (obj is null) return;
            pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                if (go.m_Destroying) return;
                List<GameObject> all = Hierarchy(go);
                foreach (GameObject g in all) g.m_Destroying = true;
                var mbs = all.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
                foreach (MonoBehaviour mb in mbs) Disable(mb);
                foreach (MonoBehaviour mb in mbs) if (mb.m_Awoken && !mb.m_Destroyed) Message(mb, "OnDestroy");
                Transform t = go.m_Transform;
                if (t.m_Parent is null) roots.Remove(go); else t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
                foreach (GameObject g in all)
                {
                    g.m_Destroyed = true;
                    foreach (Component c in g.components) Forget(c);
                }
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + c.name + "'. Destroy the game object instead.");
                    return;
                }
                if (c.gameObject is not null && c.gameObject.m_Destroying) return;
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    if (mb.m_Awoken && !mb.m_Destroyed) Message(mb, "OnDestroy");
                }
                c.gameObject?.components.Remove(c);
                Forget(c);
            }
            else obj.m_Destroyed = true;
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            if (!(c is MonoBehaviour mb)) return;
            behaviours.Remove(mb);
            invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
            StopCoroutines(mb, co => true);
        }

        static void RunDestroys()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                var due = pendingDestroys.Where(p => p.Value <= Time.s_Time + Eps).ToList();
                if (due.Count == 0) return;
                pendingDestroys.RemoveAll(p => p.Value <= Time.s_Time + Eps);
                foreach (var p in due) DestroyNow(p.Key);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null || mb.m_Destroyed) return null;
            if (mb.gameObject is not null && !mb.gameObject.ActiveInScene)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(mb, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (ReferenceEquals(co.owner, mb) && !co.done && match(co)) co.Stop();
            coroutines.RemoveAll(co => co.done);
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                MonoBehaviour mb = co.owner;
                if (mb.m_Destroyed || (mb.gameObject is not null && !mb.gameObject.ActiveInScene)) co.Stop();
                else if (co.Ready()) co.Step();
            }
            coroutines.RemoveAll(co => co.done);
        }

        internal static void Invoke(MonoBehaviour mb, string name, float time)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 0);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            invokes.Add(new Invocation { owner = mb, name = name, method = m, due = Time.s_Time + time, sequence = s_Sequence++ });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string name) =>
            invokes.RemoveAll(i => ReferenceEquals(i.owner, mb) && i.name == name);

        static void RunInvokes()
        {
            var due = invokes.Where(i => i.due <= Time.s_Time + Eps).OrderBy(i => i.due).ThenBy(i => i.sequence).ToList();
            foreach (Invocation i in due)
                if (invokes.Remove(i) && !i.owner.m_Destroyed) Call(i.owner, i.method, null);
        }

        /// <summary>
        /// Unlike Unity's player loop, this frame sends no FixedUpdate, OnGUI or rendering
        /// messages, and it uses the given deltaTime rather than measured time.
        /// </summary>
        internal static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            // Start, before a behaviour's first Update; behaviours made during Start start too.
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (mb.m_Started || !mb.m_OnEnabled || mb.m_Destroyed) continue;
                    mb.m_Started = true;
                    any = true;
                    Message(mb, "Start");
                }
                if (!any) break;
            }
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.m_Started && mb.m_OnEnabled && !mb.m_Destroyed) Message(mb, "Update");
            RunInvokes();
            RunCoroutines();
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.m_Started && mb.m_OnEnabled && !mb.m_Destroyed) Message(mb, "LateUpdate");
            RunDestroys();
        }

        internal static void Reset()
        {
            for (int pass = 0; pass < 10 && roots.Count > 0; pass++)
                foreach (GameObject go in roots.ToArray()) DestroyNow(go);
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            Assets.Clear();
        }
    }

    // The stand-in's own API, used by the player and the tests.
    public static class StandIn
    {
        // One frame: advance Time, Start for new behaviours, Update, due Invokes, due coroutines,
        // LateUpdate, end-of-frame destroys.
        public static void RunFrame(float deltaTime = 1f / 60f) => Scene.RunFrame(deltaTime);

        // RunFrame until that much stand-in time has passed.
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            if (deltaTime <= 0f) throw new ArgumentException("deltaTime must be positive.");
            double end = Time.s_Time + seconds;
            while (Time.s_Time + Scene.Eps < end) Scene.RunFrame(deltaTime);
        }

        // DestroyImmediate every scene object, forget pending work and assets, and put Time,
        // Input, Random and Debug.messages back as at start.
        public static void Reset()
        {
            Scene.Reset();
            Time.Reset();
            Input.touches = new Touch[0];
            Random.Reset();
            lock (Debug.messages) Debug.messages.Clear();
        }

        public static void AddAsset(string path, Object asset) => Assets.Add(path, asset);

        public static GameObject Prefab(string path)
        {
            var go = new GameObject(Assets.LastSegment(path));
            AddAsset(path, go);
            return go;
        }
    }
}
