// Stand-in for the Unity engine's Object: identity, names, Unity's "destroyed equals null" rule,
// Instantiate, Destroy, DontDestroyOnLoad and FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        internal int m_InstanceID = --s_NextId;
        internal bool m_Destroyed;
        string m_Name;

        public string name
        {
            get => this is Component c ? c.m_GameObject?.m_NameRaw : m_Name;
            set { if (this is Component c) { if (c.m_GameObject != null) c.m_GameObject.m_NameRaw = value; } else m_Name = value; }
        }
        internal string m_NameRaw { get => m_Name; set => m_Name = value; }
        internal Object CloneShallow() { var o = (Object)MemberwiseClone(); o.m_InstanceID = --s_NextId; return o; }
        public override int GetHashCode() => m_InstanceID;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);
        public override string ToString() => (name ?? "") + " (" + GetType().FullName + ")";

        internal static bool IsAlive(Object o) => (object)o != null && !o.m_Destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = !IsAlive(a), bn = !IsAlive(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => IsAlive(o);

        public static Object Instantiate(Object original) => Serialization.Instantiate(original, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Serialization.Instantiate(original, (position, rotation));
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);

        public static void Destroy(Object obj) { if (IsAlive(obj)) Runtime.QueueDestroy(obj); }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// The allowDestroyingAssets argument is ignored in this stub, so any live object is
        /// destroyed. Unity refuses to destroy an asset with an error unless that argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (IsAlive(obj)) Runtime.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.m_Scene = Runtime.DontDestroySceneHandle;
        }

        public static Object FindObjectOfType(Type type) { foreach (var o in Runtime.FindObjects(type)) return o; return null; }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object[] FindObjectsOfType(Type type) => new List<Object>(Runtime.FindObjects(type)).ToArray();
        public static T[] FindObjectsOfType<T>() where T : Object { var l = new List<T>(); foreach (var o in Runtime.FindObjects(typeof(T))) l.Add((T)o); return l.ToArray(); }
    }
}
