// Stands in for UnityEngine.Events: UnityAction delegates and UnityEvent with persistent calls
// (what a prefab holds, set in the editor) and runtime listeners (added from code).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    // One editor-set call: a method by name on a target object, taking the event's arguments.
    [Serializable]
    public class PersistentCall
    {
        /// <summary>
        /// Each call here always gets the event's own arguments. In Unity a persistent call can
        /// also be set in the editor to take no argument or one fixed value, which this stub cannot
        /// hold.
        /// </summary>
        public Object target;
        public string methodName;

        internal void Invoke(object[] args, Type[] types)
        {
            if (target == null || string.IsNullOrEmpty(methodName))
                return;
            MethodInfo m = Find(types);
            if (m == null)
            {
                Debug.LogError("UnityEvent: no method " + methodName + " on " + target.GetType().Name);
                return;
            }
            m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        MethodInfo Find(Type[] types)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != methodName) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != types.Length) continue;
                    bool ok = true;
                    for (int i = 0; i < ps.Length && ok; i++)
                        ok = ps[i].ParameterType.IsAssignableFrom(types[i]);
                    if (ok) return m;
                }
            }
            return null;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> m_Runtime;

        // Stand-in only: what the editor does when a call is wired to the event.
        public void AddPersistentListener(Object target, string methodName)
        {
            if (m_PersistentCalls == null) m_PersistentCalls = new List<PersistentCall>();
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        protected void AddDelegate(Delegate d)
        {
            if (d == null) return;
            if (m_Runtime == null) m_Runtime = new List<Delegate>();
            m_Runtime.Add(d);
        }

        // Runs the persistent calls, then returns a snapshot of the runtime listeners to call.
        protected Delegate[] InvokePersistent(object[] args, Type[] types)
        {
            if (m_PersistentCalls != null)
                foreach (PersistentCall call in m_PersistentCalls.ToArray())
                    if (call != null) call.Invoke(args, types);
            return m_Runtime == null ? new Delegate[0] : m_Runtime.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Listeners can only be added here. Unlike Unity's UnityEvent, this stub has no
        /// RemoveListener or RemoveAllListeners, so a runtime listener stays for the event's
        /// lifetime.
        /// </summary>
        public void AddListener(UnityAction call) { AddDelegate(call); }

        public void Invoke()
        {
            foreach (Delegate d in InvokePersistent(new object[0], Type.EmptyTypes))
                ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (Delegate d in InvokePersistent(new object[] { arg0, arg1, arg2 }, new[] { typeof(T0), typeof(T1), typeof(T2) }))
                ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
        }
    }
}
