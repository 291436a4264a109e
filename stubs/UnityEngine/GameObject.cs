// Stand-in for the Unity engine's GameObject: components, activity, tags, layers, lookups and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_Asset;     // placeholder prefab or other loaded asset: never alive
        internal bool m_Building;  // being built (clone, scene root): not alive yet
        internal int m_Scene;
        readonly Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            m_NameRaw = name;
            m_Scene = Runtime.ActiveSceneHandle;
            m_Transform = new Transform { m_GameObject = this };
            m_Components.Add(m_Transform);
            Runtime.AllObjects.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => m_Transform;
        public SceneManagement.Scene scene => new SceneManagement.Scene(m_Transform.root.m_GameObject.m_Scene);
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, where setting a tag that is
        /// not defined in the project's tag list raises an error.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored in this stub, unlike Unity, which rejects a layer outside 0 to 31 with
        /// an error.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf || m_Destroyed) return false;
                var p = m_Transform.m_Parent;
                return p == null ? !m_Asset && !m_Building : p.m_GameObject.activeInHierarchy;
            }
        }
        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            var snap = Runtime.Snapshot(this);
            m_ActiveSelf = value;
            Runtime.ApplyActivity(snap);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => Runtime.AddComponent(this, componentType);

        public T GetComponent<T>() { foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) l.Add(t); return l.ToArray(); }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        // Called on an inactive object (e.g. an effect instance just switched off), the search runs as if that object
        // were active: the party slot finds the parts of the aura it has just made and hidden.
        public T GetComponentInChildren<T>(bool includeInactive) { foreach (var go in Runtime.Subtree(this)) if (includeInactive || go.activeInHierarchy || !activeInHierarchy && ActiveUnder(go)) { var c = go.GetComponent<T>(); if (c != null) return c; } return default; }
        bool ActiveUnder(GameObject go) { for (var t = go.m_Transform; t != m_Transform; t = t.m_Parent) if (!t.m_GameObject.m_ActiveSelf) return false; return true; }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            foreach (var go in Runtime.Subtree(this)) if (includeInactive || go.activeInHierarchy) l.AddRange(go.GetComponents<T>());
            return l.ToArray();
        }
        public T GetComponentInParent<T>() { for (var t = m_Transform; t != null; t = t.m_Parent) if (t.m_GameObject.activeInHierarchy) { var c = t.m_GameObject.GetComponent<T>(); if (c != null) return c; } return default; }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName) => SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, object value) => SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            for (var t = m_Transform; t != null; t = t.m_Parent) any |= Messages.Send(t.m_GameObject, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rootOnly = name[0] == '/';
            var parts = name.Trim('/').Split('/');
            string rest = parts.Length > 1 ? string.Join("/", parts, 1, parts.Length - 1) : null;
            foreach (var go in Runtime.AllObjects.ToArray())
            {
                if (go.m_NameRaw != parts[0] || !go.activeInHierarchy || (rootOnly && go.m_Transform.m_Parent != null)) continue;
                if (rest == null) return go;
                var t = go.m_Transform.Find(rest);
                if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
            }
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag) { foreach (var go in Runtime.AllObjects) if (go.tag == tag && go.activeInHierarchy) return go; return null; }
        public static GameObject[] FindGameObjectsWithTag(string tag) { var l = new List<GameObject>(); foreach (var go in Runtime.AllObjects) if (go.tag == tag && go.activeInHierarchy) l.Add(go); return l.ToArray(); }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
