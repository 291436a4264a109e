// Stand-in for the Unity engine's rendering assets and components (Shader, Material, Texture, Mesh,
// Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter, LineRenderer): blank placeholders that hold
// their values; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1, BlendProbesAndSkybox = 2, Simple = 3 }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    // No shader code exists here: every name finds its (placeholder) shader, one per name.
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        public static int globalMaximumLOD { get; set; } = int.MaxValue;
        public int maximumLOD { get; set; } = -1;

        Shader(string name) { this.name = name; }

        public static Shader Find(string name)
        {
            if (name == null) return null;
            // Any non-null name gets a shader here, made on its first request and then reused,
            // whereas Unity's Shader.Find returns null for a name that no included shader has.
            if (!s_Shaders.TryGetValue(name, out Shader s) || s == null) s_Shaders[name] = s = new Shader(name);
            return s;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public float mipMapBias { get; set; }
    }

    // Property values are kept by name; a property "exists" once it holds a value.
    public class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; name = string.Empty; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value;
        }

        public Shader shader { get; set; }

        /// <summary>
        /// True only after a Set call for that name; Unity answers from the properties the shader
        /// declares, so there a declared property exists before any value is set.
        /// </summary>
        public bool HasProperty(string name) => m_Props.ContainsKey(name);
        T Get<T>(string name) => m_Props.TryGetValue(name, out object v) && v is T t ? t : default;

        public void SetFloat(string name, float value) => m_Props[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public void SetColor(string name, Color value) => m_Props[name] = value;
        public Color GetColor(string name) => Get<Color>(name);
        public void SetVector(string name, Vector4 value) => m_Props[name] = value;
        public Vector4 GetVector(string name) => Get<Vector4>(name);
        public void SetTexture(string name, Texture value) => m_Props[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name);
        public void SetTextureOffset(string name, Vector2 value) => m_Props[name + "_ST.offset"] = value;
        public Vector2 GetTextureOffset(string name) => Get<Vector2>(name + "_ST.offset");
        public void SetTextureScale(string name, Vector2 value) => m_Props[name + "_ST.scale"] = value;
        public Vector2 GetTextureScale(string name) => m_Props.TryGetValue(name + "_ST.scale", out object v) ? (Vector2)v : Vector2.one;

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];

        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set { m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); RecalculateBounds(); } }
        /// <summary>
        /// Handed out and kept as the same array, while Unity's triangles getter returns a copy and
        /// its setter rejects indices that point past the vertex count.
        /// </summary>
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// The same mesh as sharedMesh; Unity's mesh getter instead gives this filter its own copy
        /// of a shared mesh on first read.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        // Until given materials, a renderer uses the engine's one default material, as a primitive does.
        static Material s_Default;
        static Material DefaultMaterial => s_Default != null ? s_Default : (s_Default = new Material(Shader.Find("Standard")) { name = "Default-Material" });

        Material[] m_Shared;
        bool[] m_Instanced;

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public bool useLightProbes { get; set; } = true;

        Material[] Shared => m_Shared ??= new[] { DefaultMaterial };

        public Material[] sharedMaterials
        {
            get => (Material[])Shared.Clone();
            set { m_Shared = (Material[])(value ?? new Material[0]).Clone(); m_Instanced = null; }
        }
        public Material sharedMaterial
        {
            get => Shared.Length > 0 ? Shared[0] : null;
            set { if (Shared.Length == 0) m_Shared = new Material[1]; m_Shared[0] = value; if (m_Instanced != null) m_Instanced[0] = false; }
        }

        // Like Unity: the first read makes this renderer's own copy of each shared material.
        public Material[] materials
        {
            get
            {
                Material[] s = Shared;
                if (m_Instanced == null || m_Instanced.Length != s.Length) m_Instanced = new bool[s.Length];
                for (int i = 0; i < s.Length; i++)
                {
                    if (m_Instanced[i] || s[i] == null) continue;
                    s[i] = new Material(s[i]) { name = s[i].name + " (Instance)" };
                    m_Instanced[i] = true;
                }
                return (Material[])s.Clone();
            }
            set { sharedMaterials = value; m_Instanced = new bool[m_Shared.Length]; for (int i = 0; i < m_Instanced.Length; i++) m_Instanced[i] = true; }
        }
        public Material material
        {
            get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
            set { sharedMaterial = value; if (m_Instanced == null || m_Instanced.Length != m_Shared.Length) m_Instanced = new bool[m_Shared.Length]; m_Instanced[0] = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];

        public int positionCount { get => m_Positions.Length; set => System.Array.Resize(ref m_Positions, System.Math.Max(0, value)); }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            m_Positions[index] = position;
        }
    }
}
