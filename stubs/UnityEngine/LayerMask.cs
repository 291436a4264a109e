// Stand-in for the Unity engine's LayerMask: a 32-bit set of layers, with the built-in layer names.
namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>
        /// Only the built-in layer names are known in this stub, unlike Unity, which also resolves
        /// layers named in the project settings.
        /// </summary>
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static string LayerToName(int layer) => layer >= 0 && layer < s_Names.Length ? s_Names[layer] ?? string.Empty : string.Empty;
        public static int NameToLayer(string layerName) => layerName == null ? -1 : System.Array.IndexOf(s_Names, layerName);
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }
}
