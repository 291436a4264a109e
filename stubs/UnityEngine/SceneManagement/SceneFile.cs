// Stand-in for the Unity engine's scene files: the objects a scene holds beside its root class, read
// from <ResourcesPath>/Scenes/<scene name>.json when that file exists.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// {"objects": [{"name", "tag", "layer", "active", "position": [x,y,z], "rotation": [euler x,y,z],
    /// "scale": [x,y,z], "components": {"Class": {field or property: value}}, "children": [...]}]}.
    /// Each component takes the values written here; references it does not name stay empty.
    /// </summary>
    internal static class SceneFile
    {
        internal static void Build(string sceneName, List<GameObject> roots)
        {
            string file = Path.Combine(EngineHost.ResourcesPath, "Scenes", sceneName + ".json");
            if (!File.Exists(file)) return;
            using var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            if (doc.RootElement.TryGetProperty("objects", out var objects))
                foreach (var o in objects.EnumerateArray()) roots.Add(Make(o, null));
            Serialization.ResolveRefs();
        }

        static GameObject Make(JsonElement spec, Transform parent)
        {
            var go = new GameObject(Str(spec, "name") ?? "GameObject") { m_Building = parent == null };
            if (parent != null) go.transform.SetParent(parent, false);
            if (Str(spec, "tag") is string tag) go.tag = tag;
            if (spec.TryGetProperty("layer", out var layer)) go.layer = layer.GetInt32();
            if (spec.TryGetProperty("active", out var active)) go.m_ActiveSelf = active.GetBoolean();
            if (Vec(spec, "position") is Vector3 p) go.transform.localPosition = p;
            // The rotation is read as Euler angles, whereas Unity's own scene files store the
            // local rotation as a quaternion.
            if (Vec(spec, "rotation") is Vector3 r) go.transform.localRotation = Quaternion.Euler(r);
            if (Vec(spec, "scale") is Vector3 s) go.transform.localScale = s;
            if (spec.TryGetProperty("children", out var children))
                foreach (var c in children.EnumerateArray()) Make(c, go.transform);
            if (spec.TryGetProperty("components", out var comps))
                foreach (var c in comps.EnumerateObject())
                {
                    Type t = Runtime.FindType(c.Name);
                    var comp = t != null && typeof(Component).IsAssignableFrom(t) ? (go.GetComponent(t) ?? go.AddComponent(t)) : null;
                    if (comp == null) { Debug.LogError("Scene " + go.name + ": no component class " + c.Name); continue; }
                    // Unity never leaves a serialized string, array, list or serializable class null.
                    foreach (var f in Serialization.Fields(t))
                        if (f.GetValue(comp) == null && !typeof(Object).IsAssignableFrom(f.FieldType))
                            f.SetValue(comp, f.FieldType == typeof(string) ? "" : f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType, true));
                    Serialization.FillFromJson(comp, c.Value.GetRawText(), comp);
                    foreach (var v in c.Value.EnumerateObject())
                    {
                        // Public writable properties named in the file are set too, unless a field
                        // has the same name, whereas Unity's serializer fills only fields.
                        PropertyInfo pi = t.GetProperty(v.Name, BindingFlags.Instance | BindingFlags.Public);
                        if (pi != null && pi.CanWrite && t.GetField(v.Name) == null)
                            pi.SetValue(comp, JsonSerializer.Deserialize(v.Value.GetRawText(), pi.PropertyType, new JsonSerializerOptions { IncludeFields = true }));
                    }
                }
            return go;
        }

        static string Str(JsonElement e, string name) => e.TryGetProperty(name, out var v) ? v.GetString() : null;
        static Vector3? Vec(JsonElement e, string name)
        {
            if (!e.TryGetProperty(name, out var v)) return null;
            var a = new List<float>();
            foreach (var x in v.EnumerateArray()) a.Add(x.GetSingle());
            return new Vector3(a[0], a[1], a[2]);
        }
    }
}
