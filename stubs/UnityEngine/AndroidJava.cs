// Stand-in for the Unity engine's Java bridge (AndroidJavaObject, AndroidJavaClass). There is no Java
// here: calls do nothing and answer default values; a Java object asked for is a detached stand-in.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }

        // A reference type that is itself a Java object comes back detached (like the object the
        // caller asked for, with no Java behind it); everything else is default(T).
        static T Answer<T>() => typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract
            ? (T)(object)(typeof(T) == typeof(AndroidJavaClass) ? new AndroidJavaClass(string.Empty) : new AndroidJavaObject(string.Empty))
            : default(T);

        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) => Answer<T>();
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) => Answer<T>();
        public T Get<T>(string fieldName) => Answer<T>();
        public void Set<T>(string fieldName, T val) { }
        public T GetStatic<T>(string fieldName) => Answer<T>();
        public void SetStatic<T>(string fieldName, T val) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
