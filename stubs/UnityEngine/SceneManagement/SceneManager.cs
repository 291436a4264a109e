// Stand-in for the Unity engine's SceneManager and Scene: a scene is its root object named after it,
// carrying the root class that the EngineHost's scene table names.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        public int handle => m_Handle;
        public string name => SceneManager.NameOf(m_Handle);
        public int buildIndex => SceneManager.IndexOf(m_Handle);
        public GameObject[] GetRootGameObjects()
        {
            var l = new List<GameObject>();
            foreach (var go in Runtime.AllObjects) if (go.transform.parent == null && go.m_Scene == m_Handle && !go.m_Asset) l.Add(go);
            return l.ToArray();
        }
    }

    public class SceneManager
    {
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string> { { Runtime.DontDestroySceneHandle, "DontDestroyOnLoad" } };
        static int s_NextHandle = 1;
        internal static string s_Pending;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static string NameOf(int handle) => s_Names.TryGetValue(handle, out var n) ? n : "";
        internal static int IndexOf(int handle) => EngineHost.Scenes.FindIndex(s => s.name == NameOf(handle));
        public static Scene GetActiveScene() => new Scene(Runtime.ActiveSceneHandle);
        public static Scene GetSceneByName(string name) { foreach (var kv in s_Names) if (kv.Value == name) return new Scene(kv.Key); return default; }

        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameAt(sceneBuildIndex));
        /// <summary>
        /// Only single-mode loading exists here, whereas Unity also has overloads that take a
        /// LoadSceneMode for additive loads.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            if (sceneName == null) { Debug.LogError("Scene couldn't be loaded: no such scene index."); return; }
            // The name is not checked against the scene table, so an unknown name still loads,
            // with the default root class if one is given, whereas Unity logs an error and loads
            // nothing.
            s_Pending = sceneName;
        }
        static string NameAt(int index) => index >= 0 && index < EngineHost.Scenes.Count ? EngineHost.Scenes[index].name : null;

        // Runs at the start of the next frame, as Unity loads a scene requested during a frame.
        internal static void ProcessPending()
        {
            if (s_Pending == null) return;
            var name = s_Pending;
            s_Pending = null;
            var old = GetActiveScene();
            foreach (var go in old.GetRootGameObjects()) Runtime.DestroyNow(go);
            int handle = ++s_NextHandle;
            s_Names[handle] = name;
            Runtime.ActiveSceneHandle = handle;
            int i = EngineHost.Scenes.FindIndex(s => s.name == name);
            var rootType = i >= 0 ? EngineHost.Scenes[i].root : EngineHost.DefaultSceneRoot?.Invoke(name);
            var root = new GameObject(name) { m_Building = true };
            if (rootType != null)
            {
                var c = root.AddComponent(rootType);
                if (c != null) Serialization.Deserialize(c, new HashSet<Type>(), 0);
                Serialization.ResolveRefs();
            }
            else Debug.LogError("Scene '" + name + "' has no root class.");
            // The scene's other objects (its scene file) are in place and awake when the root class wakes.
            var others = new List<GameObject>();
            SceneFile.Build(name, others);
            foreach (var go in others) Serialization.Activate(go);
            Serialization.Activate(root);
            var scene = new Scene(handle);
            try { sceneLoaded?.Invoke(scene, LoadSceneMode.Single); } catch (Exception e) { Debug.LogException(e); }
            Runtime.Broadcast("OnLevelWasLoaded", scene.buildIndex);
        }
    }
}
