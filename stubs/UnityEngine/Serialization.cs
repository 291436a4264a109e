// Stand-in for the Unity engine's serialization: which fields are serialized, Instantiate's copy of an
// object tree (references inside the copy re-pointed), JSON fill and the editor-style wiring of
// deserialized objects (placeholder prefabs, scene roots).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    internal static class Serialization
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxWireDepth = 4, MaxCopyDepth = 7;
        static readonly HashSet<Type> s_EngineBase = new HashSet<Type> { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject), typeof(ValueType) };
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        // Stand-in libraries (engine, NGUI, plug-ins) keep all their state fields; game scripts follow Unity's rule.
        internal static bool IsStandIn(Type t) { var n = t.Assembly.GetName().Name; return n == "UnityEngine" || n == "NGUI" || n == "Plugins"; }

        internal static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var fs)) return fs;
            var l = new List<FieldInfo>();
            for (var t = type; t != null && !s_EngineBase.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(Flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(CompilerGeneratedAttribute))) continue;
                    if (!IsStandIn(t) && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    if (Serializable(f.FieldType)) l.Add(f);
                }
            return s_Fields[type] = l.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (t.IsPointer || t.IsByRef || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface) return false;
            if (t.IsValueType) return !t.IsGenericType || t.IsGenericTypeDefinition;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var r) ? r : o;
                case string _: return v;
                case Array a:
                    {
                        var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth), i);
                        return n;
                    }
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    {
                        var n = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in list) n.Add(Copy(e, map, depth));
                        return n;
                    }
            }
            var t = v.GetType();
            if (t.IsValueType) return v;
            if (depth >= MaxCopyDepth) return null;
            var c = New(t);
            CopyFields(v, c, map, depth + 1);
            return c;
        }
        static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(src.GetType()))
                try { f.SetValue(dst, Copy(f.GetValue(src), map, depth)); } catch (Exception e) { Debug.LogWarning("Copy of " + f.Name + " failed: " + e.Message); }
        }

        // Instantiate: copies the tree under the original's GameObject; Awake/OnEnable run once the copy is in place.
        internal static Object Instantiate(Object original, (Vector3 pos, Quaternion rot)? at)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = original.CloneShallow();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            var root = CloneTree(src, map, pairs);
            foreach (var (s, d) in pairs) CopyFields(s, d, map, 0);
            root.m_NameRaw = src.m_NameRaw + "(Clone)";
            var st = src.transform; var rt = root.transform;
            if (at.HasValue) { rt.position = at.Value.pos; rt.rotation = at.Value.rot; }
            else { rt.localPosition = st.position; rt.localRotation = st.rotation; }
            Activate(root);
            return map[original];
        }
        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.m_NameRaw) { tag = src.tag, layer = src.layer };
            go.m_Building = true;
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go; map[src.transform] = go.transform;
            foreach (var c in src.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                var n = Runtime.Construct(go, c.GetType());
                go.m_Components.Add(n);
                if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
                map[c] = n; pairs.Add((c, n));
            }
            foreach (Transform ch in src.transform)
            {
                var cc = CloneTree(ch.gameObject, map, pairs);
                cc.transform.SetParent(go.transform, false);
            }
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            return go;
        }
        // Ends the build of a tree made with m_Building set: the live parts get Awake and OnEnable.
        internal static void Activate(GameObject root)
        {
            var snap = Runtime.Snapshot(root);
            foreach (var g in snap.nodes) g.m_Building = false;
            Runtime.ApplyActivity(snap);
        }

        // Deserialized objects: JSON fill from <ResourcesPath>/<Type>.json, then the editor-style wiring of null fields.
        internal static void Deserialize(Component c, HashSet<Type> path, int depth)
        {
            FillFromFile(c);
            path.Add(c.GetType());
            foreach (var f in Fields(c.GetType()))
            {
                if (IsStandIn(f.DeclaringType) || f.IsDefined(typeof(HideInInspector))) continue;
                var ft = f.FieldType;
                if (ft != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(ft) || ft.IsAbstract || s_EngineBase.Contains(ft) && ft != typeof(Transform))) continue;
                if (f.GetValue(c) is Object cur && cur) continue;
                if (typeof(Component).IsAssignableFrom(ft) && ft != typeof(Transform) && (path.Contains(ft) || depth >= MaxWireDepth)) continue;
                var child = new GameObject(f.Name);
                child.transform.SetParent(c.transform, false);
                if (ft == typeof(GameObject)) { f.SetValue(c, child); continue; }
                if (ft == typeof(Transform)) { f.SetValue(c, child.transform); continue; }
                var comp = child.AddComponent(ft);
                f.SetValue(c, comp);
                if (comp != null) Deserialize(comp, path, depth + 1);
            }
            path.Remove(c.GetType());
        }

        static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = false, Converters = { new JsonStringEnumConverter() }, AllowTrailingCommas = true, ReadCommentHandling = JsonCommentHandling.Skip };
        static void FillFromFile(Component c)
        {
            var file = Path.Combine(EngineHost.ResourcesPath, c.GetType().Name + ".json");
            if (File.Exists(file)) FillFromJson(c, File.ReadAllText(file));
        }
        internal static void FillFromJson(object target, string json)
        {
            using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            if (doc.RootElement.ValueKind != JsonValueKind.Object) return;
            var fields = Fields(target.GetType());
            foreach (var p in doc.RootElement.EnumerateObject())
            {
                var f = Array.Find(fields, x => x.Name == p.Name);
                if (f == null || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                try { f.SetValue(target, JsonSerializer.Deserialize(p.Value.GetRawText(), f.FieldType, s_Json)); }
                catch (Exception e) { Debug.LogWarning("JSON field " + p.Name + " of " + target.GetType().Name + ": " + e.Message); }
            }
        }
    }

    /// <summary>Unity's JSON utility: fills an existing object's serialized fields from JSON.</summary>
    public static class JsonUtility
    {
        public static void FromJsonOverwrite(string json, object objectToOverwrite) { Serialization.FillFromJson(objectToOverwrite, json); }
    }
}
