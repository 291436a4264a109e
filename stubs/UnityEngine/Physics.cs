// Stand-in for the Unity engine's physics: colliders, character controller and rigidbody hold their
// values; rays hit the boxes around the live colliders, and trigger colliders report what enters and
// leaves their box (each frame after FixedUpdate). Nothing pushes or blocks.
namespace UnityEngine
{
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        static readonly bool[,] s_Ignored = new bool[32, 32];

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { s_Ignored[layer1, layer2] = s_Ignored[layer2, layer1] = ignore; }

        // The nearest live collider on the mask's layers whose box the ray enters within maxDistance.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            float best = maxDistance;
            bool any = false;
            foreach (Collider c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || !Enter(ray, c.bounds, out float d, out Vector3 n) || d > best) continue;
                best = d; any = true;
                hitInfo = new RaycastHit { point = ray.origin + ray.direction * d, normal = n, distance = d, collider = c };
            }
            return any;
        }
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Raycast(ray, out _, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);

        static System.Collections.Generic.List<Collider> Live()
        {
            var l = new System.Collections.Generic.List<Collider>();
            foreach (Object o in Runtime.FindObjects(typeof(Collider))) if (o is Collider c && c.enabled) l.Add(c);
            return l;
        }

        // Slab test: distance along the ray to where it enters the box (0 when it starts inside) and that face's normal.
        static bool Enter(Ray r, Bounds b, out float dist, out Vector3 normal)
        {
            float tmin = 0f, tmax = float.PositiveInfinity;
            normal = -r.direction;
            for (int i = 0; i < 3; i++)
            {
                float o = r.origin[i], d = r.direction[i], lo = b.min[i], hi = b.max[i];
                if (System.Math.Abs(d) < 1e-8f) { if (o < lo || o > hi) { dist = 0f; return false; } continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                Vector3 n = Vector3.zero; n[i] = -1f;
                if (t1 > t2) { (t1, t2) = (t2, t1); n[i] = 1f; }
                if (t1 > tmin) { tmin = t1; normal = n; }
                tmax = System.Math.Min(tmax, t2);
                if (tmin > tmax) { dist = 0f; return false; }
            }
            dist = tmin;
            return true;
        }

        // Trigger contacts: a trigger collider and another collider whose boxes overlap, one of them moved by a body
        // (Rigidbody or CharacterController) and their layers not set to ignore each other.
        static readonly System.Collections.Generic.HashSet<(Collider, Collider)> s_Contacts = new System.Collections.Generic.HashSet<(Collider, Collider)>();
        internal static void StepTriggers()
        {
            var live = Live();
            var now = new System.Collections.Generic.HashSet<(Collider, Collider)>();
            foreach (Collider t in live)
            {
                if (!t.isTrigger) continue;
                foreach (Collider o in live)
                {
                    if (o == t || o.isTrigger || o.gameObject == t.gameObject || s_Ignored[t.gameObject.layer, o.gameObject.layer]) continue;
                    if (!(o is CharacterController) && o.GetComponent<Rigidbody>() == null && t.GetComponent<Rigidbody>() == null) continue;
                    if (t.bounds.Intersects(o.bounds)) now.Add((t, o));
                }
            }
            foreach (var p in now)
                if (s_Contacts.Add(p)) Tell(p, "OnTriggerEnter");
            foreach (var p in new System.Collections.Generic.List<(Collider, Collider)>(s_Contacts))
                if (!now.Contains(p)) { s_Contacts.Remove(p); Tell(p, "OnTriggerExit"); }
        }
        static void Tell((Collider t, Collider o) p, string message)
        {
            if (Object.IsAlive(p.t) && p.t.gameObject.activeInHierarchy) p.t.gameObject.SendMessage(message, p.o, SendMessageOptions.DontRequireReceiver);
            if (Object.IsAlive(p.o) && p.o.gameObject.activeInHierarchy) p.o.gameObject.SendMessage(message, p.t, SendMessageOptions.DontRequireReceiver);
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => default;
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => new RaycastHit2D[0];
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // World-space box around the collider's local box (its center and size through the transform).
        protected virtual void LocalBox(out Vector3 center, out Vector3 size) { center = Vector3.zero; size = Vector3.zero; }

        public Bounds bounds
        {
            get
            {
                LocalBox(out Vector3 c, out Vector3 s);
                Vector3 h = s * 0.5f;
                Bounds b = new Bounds(transform.TransformPoint(c - h), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
                return b;
            }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        protected override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        protected override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = Vector3.one * (radius * 2f); }
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        public float slopeLimit { get; set; } = 45f;
        public float stepOffset { get; set; } = 0.3f;
        public Vector3 velocity { get; private set; }

        protected override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = new Vector3(radius * 2f, System.Math.Max(height, radius * 2f), radius * 2f); }

        // Moves along the ground plane at the given speed for this frame. Nothing blocks the way and
        // there is no ground to fall to, so the height is kept.
        public bool SimpleMove(Vector3 speed)
        {
            Vector3 v = new Vector3(speed.x, 0f, speed.z);
            if (enabled) transform.position += v * Time.deltaTime;
            velocity = enabled ? v : Vector3.zero;
            return true;
        }
    }

    public class ControllerColliderHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    // No simulation steps it: forces change the held velocity only.
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / mass); break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }
}
