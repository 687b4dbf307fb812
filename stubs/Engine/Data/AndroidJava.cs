// Stands in for UnityEngine.AndroidJavaObject / AndroidJavaClass (the JNI bridge to the Android activity):
// every call is logged and answered with a default value, or with what a test put in `answers`.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        // Stand-in only: tests map a method or field name to the value it should answer, or to a
        // Func<object[], object> that is called with the arguments. Nothing else fills it.
        // With no entry, calls answer default(T) (an AndroidJavaObject for T = AndroidJavaObject),
        // so billing stays unpaid: "vaildateLocalReceipt" answers false, "subscribe"/"restore" only log.
        public static readonly Dictionary<string, object> answers = new Dictionary<string, object>();

        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public string GetClassName() { return className; }

        public void Call(string methodName, params object[] args) { Answer<object>("Call", methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>("Call", methodName, args); }
        public void CallStatic(string methodName, params object[] args) { Answer<object>("CallStatic", methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>("CallStatic", methodName, args); }
        public T Get<T>(string fieldName) { return Answer<T>("Get", fieldName, null); }
        public T GetStatic<T>(string fieldName) { return Answer<T>("GetStatic", fieldName, null); }
        public void Set<T>(string fieldName, T val) { Debug.Log(GetType().Name + ".Set " + fieldName + " = " + val); }
        public void SetStatic<T>(string fieldName, T val) { Debug.Log(GetType().Name + ".SetStatic " + fieldName + " = " + val); }

        T Answer<T>(string kind, string name, object[] args)
        {
            string shown = args == null ? name : name + "(" + string.Join(", ", args.Select(a => a == null ? "null" : a.ToString())) + ")";
            Debug.Log(GetType().Name + "." + kind + " " + shown);

            object answer;
            bool found;
            lock (answers) found = answers.TryGetValue(name, out answer);
            if (found)
            {
                if (answer is Func<object[], object> f) answer = f(args ?? new object[0]);
                if (answer == null) return default(T);
                if (answer is T t) return t;
                if (typeof(T) != typeof(object)) return (T)Convert.ChangeType(answer, typeof(T));
                return default(T);
            }
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("java.lang.Object");
            return default(T);
        }

        public virtual void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
