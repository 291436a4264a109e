// Stand-in for the Unity engine's physics: colliders, character controller and rigidbody hold their
// values; rays hit the boxes around the live colliders, and trigger colliders report what enters and
// leaves their box (each frame after FixedUpdate), 2D ones on the x-y plane. Nothing pushes or blocks.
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

        // 2D trigger contacts: a trigger 2D collider and another 2D collider whose boxes overlap on the x-y plane, one of them
        // moving with a Rigidbody2D; OnTriggerEnter2D/Exit2D go to both colliders' objects and their bodies' objects.
        static readonly System.Collections.Generic.HashSet<(Collider2D, Collider2D)> s_Contacts2D = new System.Collections.Generic.HashSet<(Collider2D, Collider2D)>();
        internal static void StepTriggers2D()
        {
            var live = new System.Collections.Generic.List<Collider2D>();
            foreach (Object o in Runtime.FindObjects(typeof(Collider2D))) if (o is Collider2D c && c.enabled) live.Add(c);
            var now = new System.Collections.Generic.HashSet<(Collider2D, Collider2D)>();
            foreach (Collider2D t in live)
            {
                if (!t.isTrigger) continue;
                foreach (Collider2D o in live)
                    if (o != t && !(o.isTrigger && now.Contains((o, t))) && !s_Ignored[t.gameObject.layer, o.gameObject.layer]
                        && (t.GetComponentInParent<Rigidbody2D>() != null || o.GetComponentInParent<Rigidbody2D>() != null) && t.Overlaps(o)) now.Add((t, o));
            }
            foreach (var p in now)
                if (s_Contacts2D.Add(p)) Tell2D(p, "OnTriggerEnter2D");
            foreach (var p in new System.Collections.Generic.List<(Collider2D, Collider2D)>(s_Contacts2D))
                if (!now.Contains(p)) { s_Contacts2D.Remove(p); Tell2D(p, "OnTriggerExit2D"); }
        }
        static void Tell2D((Collider2D t, Collider2D o) p, string message)
        {
            void To(Collider2D self, Collider2D other)
            {
                if (!Object.IsAlive(self) || !self.gameObject.activeInHierarchy) return;
                self.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
                var body = self.GetComponentInParent<Rigidbody2D>();
                if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            }
            To(p.t, p.o);
            To(p.o, p.t);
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
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
        internal virtual Vector2 LocalSize => Vector2.zero;
        // Whether the colliders' boxes overlap on the x-y plane in world space.
        internal bool Overlaps(Collider2D o)
        {
            Box(out Vector2 a0, out Vector2 a1); o.Box(out Vector2 b0, out Vector2 b1);
            return a0.x <= b1.x && b0.x <= a1.x && a0.y <= b1.y && b0.y <= a1.y;
        }
        // The world box around the collider's four corners (turned with its object).
        void Box(out Vector2 min, out Vector2 max)
        {
            Vector2 h = LocalSize * 0.5f;
            min = max = transform.TransformPoint(offset - h);
            foreach (var c in new[] { new Vector2(h.x, -h.y), new Vector2(-h.x, h.y), h })
            {
                Vector2 p = transform.TransformPoint(offset + c);
                min = Vector2.Min(min, p); max = Vector2.Max(max, p);
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;
        public Vector2 size { get => m_Size; set => m_Size = value; }
        internal override Vector2 LocalSize => m_Size;
    }

    // The body a 2D collider moves with (on its object or a parent): the trigger messages go to its object too.
    public class Rigidbody2D : Component { }
}
