// Stand-in for the Unity engine's primitive objects (GameObject.CreatePrimitive): a GameObject with a
// placeholder mesh of the primitive's size, a renderer with the default material, and its collider.
namespace UnityEngine
{
    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        protected override void LocalBox(out Vector3 c, out Vector3 s)
        {
            Bounds b = sharedMesh != null ? sharedMesh.bounds : default;
            c = b.center; s = b.size;
        }
    }

    public sealed partial class GameObject
    {
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            Vector3 size = type switch
            {
                PrimitiveType.Plane => new Vector3(10f, 0f, 10f),
                PrimitiveType.Quad => new Vector3(1f, 1f, 0f),
                PrimitiveType.Capsule or PrimitiveType.Cylinder => new Vector3(1f, 2f, 1f),
                _ => Vector3.one,
            };
            Vector3 h = size * 0.5f;
            Vector3[] corners = new Vector3[8];
            for (int i = 0; i < 8; i++) corners[i] = new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z);
            Mesh mesh = new Mesh { name = type.ToString(), vertices = corners };

            GameObject go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>();
            switch (type)
            {
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Cube: go.AddComponent<BoxCollider>(); break;
                // In this stub, Capsule and Cylinder get a MeshCollider over the box mesh, whereas
                // Unity gives both a CapsuleCollider; Plane and Quad get a MeshCollider in both.
                default: go.AddComponent<MeshCollider>().sharedMesh = mesh; break;
            }
            return go;
        }
    }
}
