// Stand-in for UnityEngine's Android Java bridge (Unity engine): no Java here. Every call is
// recorded in AndroidJavaObject.Calls; calls returning an AndroidJavaObject give a plain one
// standing for that member, others the default value; "runOnUiThread" runs its runnable.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        /// <summary>Host-only: "name.member" of every call and field read, in order.</summary>
        public static readonly List<string> Calls = new List<string>();

        private readonly string _Name;

        public AndroidJavaObject(string className, params object[] args) => _Name = className;

        public void Call(string methodName, params object[] args)
        {
            Calls.Add(_Name + "." + methodName);
            if (methodName == "runOnUiThread" && args.Length > 0 && args[0] is AndroidJavaRunnable run) run();
        }

        public T Call<T>(string methodName, params object[] args) => Answer<T>(methodName);
        public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(methodName);
        public T Get<T>(string fieldName) => Answer<T>(fieldName);
        public T GetStatic<T>(string fieldName) => Answer<T>(fieldName);

        private T Answer<T>(string member)
        {
            Calls.Add(_Name + "." + member);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(_Name + "." + member) : default;
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
