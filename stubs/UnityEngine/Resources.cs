// Stand-in for the Unity engine's Resources and TextAsset: placeholder prefabs named after their root
// class, text files read from the EngineHost's Resources folder, blank art placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text { get { var b = m_Bytes; int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0; return Encoding.UTF8.GetString(b, skip, b.Length - skip); } }
        public byte[] bytes => m_Bytes;
        public override string ToString() => text;
    }

    public sealed class Resources
    {
        internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var type = systemTypeInstance ?? typeof(Object);
            string key = type.FullName + ":" + path;
            if (s_Cache.TryGetValue(key, out var cached) && cached) return cached;
            var o = LoadUncached(path.Replace('\\', '/'), type);
            if (o != null) s_Cache[key] = o;
            return o;
        }

        static Object LoadUncached(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(TextAsset) || type == typeof(Object) && FindClass(name) == null && Layout(name) == null)
            {
                var file = FindFile(path);
                if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = name };
                if (type == typeof(TextAsset)) return null;
            }
            if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
            {
                var go = Prefab(name, typeof(Component).IsAssignableFrom(type) ? type : null);
                return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
            }
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var art = (Object)Activator.CreateInstance(type);
                art.name = name;
                return art;
            }
            return null;
        }

        static Type FindClass(string name)
        {
            var t = Runtime.FindType(name);
            return t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract ? t : null;
        }

        // A placeholder prefab: an asset GameObject named after the asset carrying the class of that name.
        internal static GameObject Prefab(string name, Type fallback)
        {
            var go = new GameObject(name) { m_Asset = true };
            go.m_Scene = -1;
            var layout = Layout(name);
            // Children first, as the prefab holds them when its root wakes: each "$children" entry is a prefab name.
            if (layout != null && layout.RootElement.TryGetProperty("$children", out var kids))
                foreach (var k in kids.EnumerateArray())
                {
                    var child = Prefab(k.GetString(), null);
                    child.m_Asset = false;
                    child.transform.SetParent(go.transform, false);
                }
            var t = FindClass(name) ?? (layout != null && layout.RootElement.TryGetProperty("$class", out var cls) ? FindClass(cls.GetString()) : null) ?? fallback;
            if (t == null) { if (layout == null) Debug.LogWarning("Resources: no class named " + name + "; the prefab is an empty GameObject."); return go; }
            // "$tag": the tag the prefab's root object carries.
            if (layout != null && layout.RootElement.TryGetProperty("$tag", out var tag)) go.tag = tag.GetString();
            var c = go.AddComponent(t);
            if (c != null) Serialization.Deserialize(c, new HashSet<Type>(), 0, layout?.RootElement.Clone());
            // "$add": class names of further components the root object carries; "Name/Class" puts one on a child
            // object of that name ("A/B/Class" deeper down; a child of that name already made is taken). An entry may be
            // an object: {"$class": "Name/Class", its fields...} (e.g. an item's own settings).
            if (layout != null && layout.RootElement.TryGetProperty("$add", out var adds))
                foreach (var a in adds.EnumerateArray())
                {
                    bool obj = a.ValueKind == JsonValueKind.Object;
                    string[] p = (obj ? a.GetProperty("$class") : a).GetString().Split('/');
                    var on = go;
                    for (int i = 0; i < p.Length - 1; i++)
                    {
                        var next = on.transform.Find(p[i])?.gameObject;
                        if (next == null) { next = new GameObject(p[i]); next.transform.SetParent(on.transform, false); }
                        on = next;
                    }
                    if (FindClass(p[p.Length - 1]) is Type at && on.AddComponent(at) is Component ac) Serialization.Deserialize(ac, new HashSet<Type>(), 0, obj ? a.Clone() : (JsonElement?)null);
                }
            Serialization.ResolveRefs();
            return go;
        }

        // A prefab's layout, <name>.json when it holds "$class" (the class of a prefab not named after it) or
        // "$children" (the prefab names of its child objects); its other values fill the class's fields.
        static JsonDocument Layout(string name)
        {
            var file = Path.Combine(EngineHost.ResourcesPath, name + ".json");
            if (!File.Exists(file)) return null;
            var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            return doc.RootElement.ValueKind == JsonValueKind.Object && (doc.RootElement.TryGetProperty("$class", out _) || doc.RootElement.TryGetProperty("$children", out _) || doc.RootElement.TryGetProperty("$add", out _) || doc.RootElement.TryGetProperty("$tag", out _)) ? doc : null;
        }

        static string FindFile(string path)
        {
            var full = Path.Combine(EngineHost.ResourcesPath, path);
            if (File.Exists(full)) return full;
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var files = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
            Array.Sort(files, StringComparer.Ordinal);
            return files.Length > 0 ? files[0] : null;
        }

        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }
}
