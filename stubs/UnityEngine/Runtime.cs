// Stand-in for the Unity engine's player loop: object registry, activation and lifecycle messages
// (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy), destroys and the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Runtime
    {
        internal const int DontDestroySceneHandle = -2;
        internal static int ActiveSceneHandle = 1;
        internal static readonly List<GameObject> AllObjects = new List<GameObject>();
        internal static readonly List<Component> Live = new List<Component>();   // awoken, not destroyed, in Awake order
        static readonly List<Object> s_Destroys = new List<Object>();

        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            if (name == null) return null;
            if (s_Types.TryGetValue(name, out var found)) return found;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                if ((found = asm.GetType(name, false)) != null) return s_Types[name] = found;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types; try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var t in types) if (t != null && t.Name == name) return s_Types[name] = t;
            }
            return s_Types[name] = null;
        }

        internal static List<GameObject> Subtree(GameObject go)
        {
            var l = new List<GameObject>();
            void Walk(Transform t) { l.Add(t.m_GameObject); foreach (var c in t.m_Children.ToArray()) Walk(c); }
            Walk(go.transform);
            return l;
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (var go in AllObjects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type == typeof(GameObject) || type == typeof(Object)) { yield return go; if (type == typeof(GameObject)) continue; }
                foreach (var c in go.m_Components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed) yield return c;
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) { Debug.LogError("AddComponent asking for invalid type " + type); return null; }
            if (type == typeof(Transform)) return go.transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (rt != null && go.GetComponent(rt) == null) AddComponent(go, rt);
            Component c;
            try { c = Construct(go, type); }
            catch (Exception e) { Debug.LogException(e); return null; }
            go.m_Components.Add(c);
            if (go.activeInHierarchy) Activate(c);
            return c;
        }
        internal static Component Construct(GameObject go, Type type)
        {
            var prev = Component.s_Constructing;
            Component.s_Constructing = go;
            try { var c = (Component)Activator.CreateInstance(type, true); c.m_GameObject = go; return c; }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            finally { Component.s_Constructing = prev; }
        }

        // Activity: snapshot which objects of a subtree are alive, change something, then send messages for the difference.
        internal static (List<GameObject> nodes, bool[] was) Snapshot(GameObject go)
        {
            var nodes = Subtree(go); var was = new bool[nodes.Count];
            for (int i = 0; i < nodes.Count; i++) was[i] = nodes[i].activeInHierarchy;
            return (nodes, was);
        }
        internal static void ApplyActivity((List<GameObject> nodes, bool[] was) s)
        {
            for (int i = 0; i < s.nodes.Count; i++)
            {
                var go = s.nodes[i];
                bool now = go.activeInHierarchy;
                if (now == s.was[i]) continue;
                foreach (var c in go.m_Components.ToArray())
                {
                    if (c.m_Destroyed) continue;
                    if (now) { if (go.activeInHierarchy) Activate(c); }
                    else { SetLive(c, false); if (c is MonoBehaviour mb) Coroutines.Stop(mb, _ => true); }
                }
            }
        }
        internal static void Activate(Component c)
        {
            if (c.m_Destroyed) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Live.Add(c);
                Messages.Lifecycle(c, "Awake");
                if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
            }
            SetLive(c, c.EnabledFlag);
        }
        internal static void RefreshEnabled(Component c)
        {
            if (c.m_GameObject == null || !c.m_GameObject.activeInHierarchy) return;
            if (!c.m_Awoken) Activate(c); else SetLive(c, c.EnabledFlag);
        }
        static void SetLive(Component c, bool live)
        {
            if (c.m_LiveEnabled == live || !c.m_Awoken) return;
            c.m_LiveEnabled = live;
            Messages.Lifecycle(c, live ? "OnEnable" : "OnDisable");
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            s_Destroys.Add(obj);
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                var nodes = Subtree(go);
                foreach (var n in nodes) foreach (var c in n.m_Components.ToArray()) SetLive(c, false);
                foreach (var n in nodes)
                {
                    foreach (var c in n.m_Components.ToArray()) DestroyComponent(c);
                    n.m_Destroyed = true;
                    AllObjects.Remove(n);
                }
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
                SetLive(c, false);
                DestroyComponent(c);
                c.m_GameObject?.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }
        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb) { Coroutines.Stop(mb, _ => true); Invoker.Cancel(mb, null); }
            if (c.m_Awoken) Messages.Lifecycle(c, "OnDestroy");
            c.m_Destroyed = true;
            Live.Remove(c);
        }
        // Destroy takes effect at the end of the frame (objects destroyed in OnDestroy go in the same pass).
        static void ProcessDestroys()
        {
            while (s_Destroys.Count > 0)
            {
                var due = s_Destroys.ToArray();
                s_Destroys.Clear();
                foreach (var o in due) if (Object.IsAlive(o)) DestroyNow(o);
            }
        }

        internal static void Broadcast(string message, object arg = null)
        {
            foreach (var c in Live.ToArray()) if (!c.m_Destroyed && c is MonoBehaviour) Messages.Call(c, message, arg);
        }

        static void Phase(string message, bool start)
        {
            foreach (var c in Live.ToArray())
            {
                if (c.m_Destroyed || !c.m_LiveEnabled) continue;
                if (start) { if (!c.m_Started) { c.m_Started = true; Messages.Lifecycle(c, "Start"); } }
                else if (c.m_Started) Messages.Lifecycle(c, message);
            }
        }

        internal static void RunFrame(float dt)
        {
            Time.Advance(dt);
            SceneManagement.SceneManager.ProcessPending();
            Phase(null, true);
            // FixedUpdate runs exactly once per frame whatever dt is, whereas Unity runs it zero
            // or more times per frame to keep pace with fixedDeltaTime.
            Phase("FixedUpdate", false);
            Physics.StepTriggers();
            Physics.StepTriggers2D();
            Phase("Update", false);
            Invoker.Run();
            Coroutines.Run(false);
            Phase("LateUpdate", false);
            Coroutines.Run(true);
            ProcessDestroys();
        }
    }

    // Reflection-based messages (cached per type and name), as Unity sends them; a script's exception is logged.
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Methods(Type type, string name)
        {
            if (s_Cache.TryGetValue((type, name), out var ms)) return ms;
            var l = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var m in t.GetMethods(Flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !l.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition())) l.Add(m);
            return s_Cache[(type, name)] = l.ToArray();
        }
        internal static MethodInfo FindMethod(Type type, string name, object arg)
        {
            MethodInfo best = null;
            foreach (var m in Methods(type, name))
            {
                int n = m.GetParameters().Length;
                if (best == null || (arg != null ? n == 1 : n == 0) && best.GetParameters().Length != (arg != null ? 1 : 0)) best = m;
            }
            return best;
        }
        internal static object Call(Component target, MethodInfo m, object arg)
        {
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                var pt = ps[0].ParameterType;
                if (arg is string s && pt != typeof(string) && pt != typeof(object))
                {
                    // A GameObject parameter takes the object at that path (a handler wired with an object argument).
                    try { arg = pt == typeof(GameObject) ? GameObject.Find(s) : pt.IsEnum ? Enum.Parse(pt, s, true) : Convert.ChangeType(s, pt, System.Globalization.CultureInfo.InvariantCulture); } catch { }
                }
                if (arg == null && pt.IsValueType) arg = Activator.CreateInstance(pt);
                args = new[] { arg };
            }
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
            catch (Exception e) { Debug.LogException(e, target); }
            return null;
        }
        // Calls the named method if the component has it; a method returning IEnumerator runs as a coroutine.
        internal static bool Call(Component target, string name, object arg)
        {
            var m = FindMethod(target.GetType(), name, arg);
            if (m == null) return false;
            var r = Call(target, m, arg);
            if (r is IEnumerator e && target is MonoBehaviour mb && mb.m_GameObject.activeInHierarchy) Coroutines.Start(mb, e, null);
            return true;
        }
        internal static void Lifecycle(Component c, string name)
        {
            foreach (var m in Methods(c.GetType(), name))
            {
                if (m.GetParameters().Length != 0) continue;
                if (Call(c, m, null) is IEnumerator e && c is MonoBehaviour mb && mb.m_GameObject.activeInHierarchy) Coroutines.Start(mb, e, null);
                return;
            }
        }
        internal static bool Send(GameObject go, string name, object arg)
        {
            bool any = false;
            foreach (var c in go.m_Components.ToArray()) if (c is MonoBehaviour && !c.m_Destroyed) any |= Call(c, name, arg);
            return any;
        }
    }

    internal static class Invoker
    {
        class Item { public MonoBehaviour target; public string name; public float time, rate; }
        static readonly List<Item> s_Items = new List<Item>();
        internal static void Add(MonoBehaviour mb, string name, float time, float rate) => s_Items.Add(new Item { target = mb, name = name, time = Time.time + time, rate = rate });
        internal static void Cancel(MonoBehaviour mb, string name) => s_Items.RemoveAll(i => i.target == (object)mb && (name == null || i.name == name));
        internal static bool IsInvoking(MonoBehaviour mb, string name) => s_Items.Exists(i => i.target == (object)mb && (name == null || i.name == name));
        internal static void Run()
        {
            foreach (var i in s_Items.ToArray())
            {
                if (!s_Items.Contains(i) || i.time > Time.time) continue;
                if (i.target.m_Destroyed) { s_Items.Remove(i); continue; }
                if (i.rate > 0f) i.time += i.rate; else s_Items.Remove(i);
                if (!Messages.Call(i.target, i.name, null)) Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.name + " couldn't be called.");
            }
        }
    }

    public static class EngineHost
    {
        internal static readonly List<(string name, Type root)> Scenes = new List<(string, Type)>();
        public static string ResourcesPath { get; set; } = "Resources";
        public static string PersistentDataPath { get; set; } = "playerdata";
        public static Func<string, Type> DefaultSceneRoot { get; set; }
        public static void RegisterScene(string name, Type rootType) => Scenes.Add((name, rootType));
        public static void RunFrame(float deltaTime) => Runtime.RunFrame(deltaTime);
        // True while a coroutine waits on outside work (web request, async operation): a host may pace frames in real time then.
        public static bool WaitingOnOutside => Coroutines.WaitingOnOutside;
        // True once the game called Application.Quit.
        public static bool QuitRequested => Application.QuitRequested;
        // Sends OnApplicationQuit to every live script (the host calls it before it exits).
        public static void Quit() => Runtime.Broadcast("OnApplicationQuit");
        // A fresh player start: every object destroyed at once (DontDestroyOnLoad ones and loaded assets too; their
        // invokes and coroutines go with them), no scene load pending, PlayerPrefs read again from PersistentDataPath,
        // the time scale and physics step at their start values (the clock runs on).
        public static void Reset()
        {
            for (int pass = 0; pass < 3; pass++)
                foreach (var go in Runtime.AllObjects.ToArray())
                    if (go.transform.m_Parent == null) Runtime.DestroyNow(go);
            Resources.s_Cache.Clear(); SceneManagement.SceneManager.s_Pending = null; PlayerPrefs.s_Data = null; TouchScreenKeyboard.s_Open = null;
            Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f;
        }
    }
}
