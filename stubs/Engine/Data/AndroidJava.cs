// Stands in for UnityEngine.AndroidJavaObject / AndroidJavaClass (the JNI bridge to the Android activity):
// every call is logged and answered with a default value, or with what a test put in `answers`.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        // Stand-in only: tests map a method or field name to the value it should answer.
        // With no entry, calls answer default(T) (an AndroidJavaObject for T = AndroidJavaObject),
        // so billing stays unpaid: "vaildateLocalReceipt" answers false, "subscribe"/"restore" only log.
        public static readonly Dictionary<string, object> answers = new Dictionary<string, object>();

        public AndroidJavaObject(string className) { }

        public void Call(string methodName, params object[] args) { Answer<object>("Call", methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>("Call", methodName, args); }
        public T GetStatic<T>(string fieldName) { return Answer<T>("GetStatic", fieldName, null); }

        T Answer<T>(string kind, string name, object[] args)
        {
            string shown = args == null ? name : name + "(" + string.Join(", ", args.Select(a => a == null ? "null" : a.ToString())) + ")";
            Debug.Log(GetType().Name + "." + kind + " " + shown);

            object answer;
            bool found;
            lock (answers) found = answers.TryGetValue(name, out answer);
            if (found) return answer is T t ? t : default(T);
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("java.lang.Object");
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
