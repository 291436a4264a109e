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
        const int MaxWireDepth = 6, MaxCopyDepth = 7;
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
        // In that JSON a Component field may hold an object (its child's own fields, nested the same way) and a
        // Component/GameObject array field a list of child names or objects (the children the editor put there);
        // such an object may name extra components of that child in "$add" ("Class", or "Name/Class" on a child of it).
        internal static void Deserialize(Component c, HashSet<Type> path, int depth, JsonElement? spec = null)
        {
            var file = FillFromFile(c);
            if (spec.HasValue) FillFromJson(c, spec.Value.GetRawText(), c);
            // "$add" in a class's own file: components every object of that class carries (as [RequireComponent]).
            if (Find(file, "$add") is JsonElement req && req.ValueKind == JsonValueKind.Array)
                foreach (var a in req.EnumerateArray())
                    if (a.ValueKind == JsonValueKind.String && Runtime.FindType(a.GetString()) is Type at && typeof(Component).IsAssignableFrom(at) && c.GetComponent(at) == null) c.gameObject.AddComponent(at);
            path.Add(c.GetType());
            foreach (var f in Fields(c.GetType()))
            {
                // A stand-in's own fields (e.g. an input's label) are wired only where the JSON names them.
                if (IsStandIn(f.DeclaringType) && (Find(spec, f.Name) ?? Find(file, f.Name)) == null) continue;
                var ft = f.FieldType;
                // Unity never leaves a serialized string, array, list or serializable class null.
                if (f.GetValue(c) == null && !typeof(Object).IsAssignableFrom(ft))
                    f.SetValue(c, ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : New(ft));
                if (f.IsDefined(typeof(HideInInspector))) continue;
                JsonElement? sub = Find(spec, f.Name) ?? Find(file, f.Name);
                // null: a reference the asset leaves empty (a prefab's field that the script fills from the scene).
                if (sub?.ValueKind == JsonValueKind.Null) continue;
                // An array or a List<> of components: the children the JSON names.
                if (ObjectList(ft) is Type et && Wirable(et))
                {
                    if (f.GetValue(c) is IList cur0 && System.Linq.Enumerable.Any(System.Linq.Enumerable.Cast<object>(cur0), o => o is Object u && u) || sub?.ValueKind != JsonValueKind.Array) continue;
                    var items = new List<JsonElement>(sub.Value.EnumerateArray());
                    var arr = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++)
                        arr.SetValue(WireChild(c, et, items[i].ValueKind == JsonValueKind.String ? items[i].GetString() : f.Name + i, path, depth, items[i].ValueKind == JsonValueKind.Object ? items[i] : (JsonElement?)null), i);
                    if (ft.IsArray) f.SetValue(c, arr);
                    else { var l = (IList)Activator.CreateInstance(ft); foreach (var o in arr) l.Add(o); f.SetValue(c, l); }
                    continue;
                }
                // A serializable class the JSON gives as an object (e.g. a group of widgets): its null component and
                // GameObject fields are wired as the editor does, children of an object named after the field.
                if (!Wirable(ft) && sub?.ValueKind == JsonValueKind.Object && ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && f.GetValue(c) is object inner)
                {
                    Transform holder = null;
                    foreach (var g in Fields(ft))
                        if (Wirable(g.FieldType) && !(g.GetValue(inner) is Object had && had))
                        {
                            if (holder == null) { holder = c.transform.Find(f.Name) ?? new GameObject(f.Name).transform; holder.SetParent(c.transform, false); }
                            g.SetValue(inner, WireChild(holder, g.FieldType, g.Name, path, depth, Find(sub, g.Name) is JsonElement gs && gs.ValueKind == JsonValueKind.Object ? gs : (JsonElement?)null));
                        }
                    continue;
                }
                if (!Wirable(ft)) continue;
                if (f.GetValue(c) is Object cur && cur) continue;
                // A field of a type being deserialized further up points back at that ancestor, as the editor wires it.
                if (typeof(Component).IsAssignableFrom(ft) && path.Contains(ft) && sub == null)
                {
                    for (var t = c.transform.parent; t != null; t = t.parent) if (t.gameObject.GetComponent(ft) is Component up && up) { f.SetValue(c, up); break; }
                    continue;
                }
                if (typeof(Component).IsAssignableFrom(ft) && ft != typeof(Transform) && (path.Contains(ft) || depth >= MaxWireDepth) && sub?.ValueKind != JsonValueKind.Object) continue;
                f.SetValue(c, WireChild(c, ft, f.Name, path, depth, sub?.ValueKind == JsonValueKind.Object ? sub : null));
            }
            path.Remove(c.GetType());
        }
        static Type ObjectList(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        static bool Wirable(Type ft) => ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && (!s_EngineBase.Contains(ft) || ft == typeof(Transform));
        static JsonElement? Find(JsonElement? spec, string name) => spec?.ValueKind == JsonValueKind.Object && spec.Value.TryGetProperty(name, out var v) ? v : (JsonElement?)null;
        static object WireChild(Component owner, Type ft, string name, HashSet<Type> path, int depth, JsonElement? spec)
        {
            var parent = owner.transform;
            GameObject child = null;
            // "$ref": the path of the object the editor linked here (from the owner, ".." going up), e.g. a wrap
            // content inside its scroll view or a sibling panel, "." the owner's own object; made there if missing. An object already there is
            // taken, given the field's component if it lacks one.
            if (Find(spec, "$ref") is JsonElement r && r.ValueKind == JsonValueKind.String)
            {
                var parts = r.GetString().Split('/');
                for (int i = 0; i < parts.Length - 1; i++)
                {
                    var next = parts[i] == ".." ? parent.parent : parent.Find(parts[i]);
                    if (next == null) { next = new GameObject(parts[i]).transform; next.SetParent(parent, false); }
                    parent = next;
                }
                name = parts[parts.Length - 1];
                child = name == "." ? parent.gameObject : parent.Find(name)?.gameObject;   // ".": the object itself
                if (child != null && ft != typeof(GameObject) && ft != typeof(Transform) && child.GetComponent(ft) is Component have && have) return have;
            }
            if (child == null) { child = new GameObject(name); child.transform.SetParent(parent, false); }
            // "$tag" and "$layer": the tag and layer the editor gave that object.
            if (Find(spec, "$tag") is JsonElement tag) child.tag = tag.GetString();
            if (Find(spec, "$layer") is JsonElement layer) child.layer = layer.GetInt32();
            // "$position": where the editor placed that object in its parent ([x, y, z]).
            if (Find(spec, "$position") is JsonElement pos && pos.GetArrayLength() == 3) child.transform.localPosition = new Vector3(pos[0].GetSingle(), pos[1].GetSingle(), pos[2].GetSingle());
            // "$active": false for an object the editor left inactive (it wakes when first activated).
            if (Find(spec, "$active") is JsonElement act) child.m_ActiveSelf = act.GetBoolean();
            // "$add": class names of further components the editor put on that object (e.g. a button's label).
            if (Find(spec, "$add") is JsonElement add && add.ValueKind == JsonValueKind.Array)
                foreach (var a in add.EnumerateArray())
                {
                    // "Name/Class" puts the component on a child object of that name ("A/B/Class" deeper down; a child
                    // of that name already made is taken).
                    // An entry may be an object: {"$class": "Name/Class", its fields...} (e.g. a button's onClick).
                    bool obj = a.ValueKind == JsonValueKind.Object;
                    string[] p = (obj ? a.GetProperty("$class") : a).GetString().Split('/');
                    var on = child;
                    for (int i = 0; i < p.Length - 1; i++)
                    {
                        var next = i < p.Length - 2 ? on.transform.Find(p[i])?.gameObject : null;
                        if (next == null) { next = new GameObject(p[i]); next.transform.SetParent(on.transform, false); }
                        on = next;
                    }
                    // An editor-put component is deserialized like the others (its own fields wired).
                    if (Runtime.FindType(p[p.Length - 1]) is Type at && typeof(Component).IsAssignableFrom(at) && on.AddComponent(at) is Component added) Deserialize(added, path, depth + 1, obj ? a : (JsonElement?)null);
                }
            if (ft == typeof(GameObject)) return child;
            if (ft == typeof(Transform)) return child.transform;
            // A component that "$add" already put there (or one it required) is the one linked.
            var comp = child.GetComponent(ft) is Component had && had ? had : child.AddComponent(ft);
            if (comp != null) Deserialize(comp, path, depth + 1, spec);
            return comp;
        }

        static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = false, Converters = { new JsonStringEnumConverter() }, AllowTrailingCommas = true, ReadCommentHandling = JsonCommentHandling.Skip };
        static JsonElement? FillFromFile(Component c)
        {
            var file = Path.Combine(EngineHost.ResourcesPath, c.GetType().Name + ".json");
            if (!File.Exists(file)) return null;
            string json = File.ReadAllText(file);
            FillFromJson(c, json, c);
            using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            return doc.RootElement.Clone();
        }
        // owner: the component being deserialized; references inside its lists are resolved by ResolveRefs.
        internal static void FillFromJson(object target, string json, Component owner = null)
        {
            using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            if (doc.RootElement.ValueKind != JsonValueKind.Object) return;
            var fields = Fields(target.GetType());
            foreach (var p in doc.RootElement.EnumerateObject())
            {
                var f = Array.Find(fields, x => x.Name == p.Name);
                if (f == null || typeof(Object).IsAssignableFrom(f.FieldType) || ObjectList(f.FieldType) is Type lt && typeof(Object).IsAssignableFrom(lt)) continue;
                if (owner != null && p.Value.ValueKind == JsonValueKind.Array && RefElement(f.FieldType) is Type et) { f.SetValue(target, RefList(f.FieldType, et, p.Value, owner)); continue; }
                try { f.SetValue(target, JsonSerializer.Deserialize(p.Value.GetRawText(), f.FieldType, s_Json)); }
                catch (Exception e) { Debug.LogWarning("JSON field " + p.Name + " of " + target.GetType().Name + ": " + e.Message); }
            }
        }

        // A list of a serializable class holding references, e.g. "onClick": [{"mTarget": "" or "Path/From/Root[:Class]", "mMethodName": "OnClickX"}]: set by ResolveRefs once the tree is built.
        static readonly List<(object obj, FieldInfo f, Component owner, string path)> s_Refs = new List<(object, FieldInfo, Component, string)>();
        static Type RefElement(Type t)
        {
            var et = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            return et != null && !typeof(Object).IsAssignableFrom(et) && Serializable(et) && et.IsClass && et != typeof(string) && Array.Exists(Fields(et), f => typeof(Object).IsAssignableFrom(f.FieldType)) ? et : null;
        }
        static object RefList(Type ft, Type et, JsonElement items, Component owner)
        {
            var l = new List<object>();
            foreach (var item in items.EnumerateArray())
            {
                var e = New(et);
                FillFromJson(e, item.GetRawText(), owner);
                foreach (var f in Fields(et))
                    if (typeof(Object).IsAssignableFrom(f.FieldType) && item.ValueKind == JsonValueKind.Object && item.TryGetProperty(f.Name, out var r) && r.ValueKind == JsonValueKind.String) s_Refs.Add((e, f, owner, r.GetString()));
                l.Add(e);
            }
            if (ft.IsArray) { var a = Array.CreateInstance(et, l.Count); for (int i = 0; i < l.Count; i++) a.SetValue(l[i], i); return a; }
            var list = (IList)Activator.CreateInstance(ft);
            foreach (var e in l) list.Add(e);
            return list;
        }
        // Called once a prefab or scene object tree is complete.
        internal static void ResolveRefs()
        {
            var refs = s_Refs.ToArray();
            s_Refs.Clear();
            foreach (var (obj, f, owner, r) in refs)
            {
                int k = r.LastIndexOf(':');
                string path = k < 0 ? r : r.Substring(0, k);
                var t = owner.transform.root.Find(path);
                Type want = k < 0 ? f.FieldType : Runtime.FindType(r.Substring(k + 1));
                Object v = t == null || want == null ? null : want == typeof(GameObject) ? t.gameObject : want == typeof(Transform) ? t : t.gameObject.GetComponent(want);
                // ":Class" in a class's own file names the object that file describes: where that object sits inside
                // another layout (not at its root), the nearest one up from the control.
                if (v == null && path.Length == 0 && want != null && typeof(Component).IsAssignableFrom(want))
                    for (var up = owner.transform; up != null && v == null; up = up.parent) v = up.gameObject.GetComponent(want);
                if (v != null && f.FieldType.IsInstanceOfType(v)) f.SetValue(obj, v);
                else Debug.LogWarning("Reference '" + r + "' in " + owner.name + "/" + owner.GetType().Name + " found nothing.");
            }
        }
    }

    /// <summary>Unity's JSON utility: fills an existing object's serialized fields from JSON.</summary>
    public static class JsonUtility
    {
        public static void FromJsonOverwrite(string json, object objectToOverwrite) { Serialization.FillFromJson(objectToOverwrite, json); }
    }
}
