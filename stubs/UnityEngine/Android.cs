// Stand-in for Unity's UnityEngine.AndroidJavaClass / AndroidJavaObject: there is no Java here, so
// every call is logged (Debug.Log) and answers nothing (default values); GetStatic of an object
// gives another logging AndroidJavaObject so chained calls work.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string name;
        public AndroidJavaObject(string className, params object[] args) { name = className; Debug.Log($"AndroidJavaObject {className}({Args(args)})"); }
        internal AndroidJavaObject(string name, bool quiet) { this.name = name; }

        static string Args(object[] args) => args == null ? "" : string.Join(", ", args.Select(a => a?.ToString() ?? "null"));

        public void Call(string methodName, params object[] args) => Debug.Log($"{name}.{methodName}({Args(args)})");
        public T Call<T>(string methodName, params object[] args) { Call(methodName, args); return Answer<T>(name + "." + methodName); }
        public void CallStatic(string methodName, params object[] args) => Debug.Log($"{name}.{methodName}({Args(args)}) [static]");
        public T CallStatic<T>(string methodName, params object[] args) { CallStatic(methodName, args); return Answer<T>(name + "." + methodName); }
        public T GetStatic<T>(string fieldName) { Debug.Log($"{name}.{fieldName} [static get]"); return Answer<T>(name + "." + fieldName); }

        static T Answer<T>(string what) =>
            typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(what, true) : default;

        /// <summary>
        /// An empty body: nothing is released here, unlike Unity, where Dispose frees the reference
        /// held to the Java object.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { Debug.Log($"AndroidJavaClass {className}"); }
    }
}
