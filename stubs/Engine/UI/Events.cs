// Stands in for UnityEngine.Events: UnityAction delegates and UnityEvent with persistent calls
// (what a prefab holds, set in the editor) and runtime listeners (added from code).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    // One editor-set call: a method by name on a target object. The method takes the event's
    // arguments, or the fixed argument when one is set, or nothing.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        // Stand-in only: a fixed argument set in the editor, kept in serializable fields.
        public int argumentKind;   // 0 none, 1 Object, 2 int, 3 float, 4 string, 5 bool
        public Object objectArgument;
        public int intArgument;
        public float floatArgument;
        public string stringArgument;
        public bool boolArgument;

        internal object argument
        {
            get
            {
                switch (argumentKind)
                {
                    case 1: return objectArgument;
                    case 2: return intArgument;
                    case 3: return floatArgument;
                    case 4: return stringArgument;
                    case 5: return boolArgument;
                    default: return null;
                }
            }
            set
            {
                argumentKind = value is Object ? 1 : value is int ? 2 : value is float ? 3 : value is string ? 4 : value is bool ? 5 : 0;
                objectArgument = value as Object;
                if (value is int i) intArgument = i;
                if (value is float f) floatArgument = f;
                stringArgument = value as string;
                if (value is bool b) boolArgument = b;
            }
        }

        internal void Invoke(object[] args, Type[] types)
        {
            if (target == null || string.IsNullOrEmpty(methodName))
                return;
            MethodInfo m = null;
            object[] callArgs = args;
            if (argumentKind != 0)
            {
                object a = argument;
                m = Find(new[] { a != null ? a.GetType() : typeof(Object) });
                callArgs = new[] { a };
            }
            if (m == null)
            {
                m = Find(types);
                callArgs = args;
            }
            if (m == null && types.Length > 0)
            {
                m = Find(Type.EmptyTypes);
                callArgs = new object[0];
            }
            if (m == null)
            {
                Debug.LogError("UnityEvent: no method " + methodName + " on " + target.GetType().Name);
                return;
            }
            m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, callArgs, null);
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

        // Stand-in only: what the editor does when a call is wired to the event; the argument,
        // when given (Object, int, float, string or bool), is passed instead of the event's.
        public void AddPersistentListener(Object target, string methodName)
        {
            AddPersistentListener(target, methodName, null);
        }

        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            if (m_PersistentCalls == null) m_PersistentCalls = new List<PersistentCall>();
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        public int GetPersistentEventCount() { return m_PersistentCalls == null ? 0 : m_PersistentCalls.Count; }
        public Object GetPersistentTarget(int index) { return m_PersistentCalls[index].target; }
        public string GetPersistentMethodName(int index) { return m_PersistentCalls[index].methodName; }

        public void RemoveAllListeners()
        {
            if (m_Runtime != null) m_Runtime.Clear();
        }

        protected void AddDelegate(Delegate d)
        {
            if (d == null) return;
            if (m_Runtime == null) m_Runtime = new List<Delegate>();
            m_Runtime.Add(d);
        }

        protected void RemoveDelegate(Delegate d)
        {
            if (m_Runtime != null && d != null) m_Runtime.RemoveAll(x => x.Equals(d));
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
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }

        public void Invoke()
        {
            foreach (Delegate d in InvokePersistent(new object[0], Type.EmptyTypes))
                ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in InvokePersistent(new object[] { arg0 }, new[] { typeof(T0) }))
                ((UnityAction<T0>)d)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in InvokePersistent(new object[] { arg0, arg1 }, new[] { typeof(T0), typeof(T1) }))
                ((UnityAction<T0, T1>)d)(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (Delegate d in InvokePersistent(new object[] { arg0, arg1, arg2 }, new[] { typeof(T0), typeof(T1), typeof(T2) }))
                ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
        }
    }
}
