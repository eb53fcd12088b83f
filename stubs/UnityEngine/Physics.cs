// Stands in for Unity's physics: colliders (spheres by radius, boxes by their bounds), rigidbodies as
// value holders, Physics.OverlapSphere and the trigger messages sent each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // World shape, taken once per physics step.
        internal Bounds m_Bounds;
        internal Vector3 m_Center;
        internal float m_Radius = -1;
        internal Rigidbody m_Rb;
        internal virtual void Cache() { m_Bounds = bounds; m_Rb = attachedRigidbody; }

        internal bool Overlaps(Vector3 c, float r) =>
            m_Radius >= 0 ? Vector3.Distance(m_Center, c) <= m_Radius + r : Vector3.Distance(m_Bounds.ClosestPoint(c), c) <= r;
        internal bool Overlaps(Collider o) =>
            m_Bounds.Intersects(o.m_Bounds) && (m_Radius >= 0 ? o.Overlaps(m_Center, m_Radius) : o.m_Radius >= 0 ? Overlaps(o.m_Center, o.m_Radius) : true);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), Vector3.one * (2 * r));
            }
        }
        internal override void Cache() { base.Cache(); m_Center = m_Bounds.center; m_Radius = m_Bounds.extents.x; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                // Rotation and any center offset are ignored here, so a rotated box is tested as
                // an axis-aligned one. In Unity, a box collider turns with its transform.
                return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)));
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public bool useGravity = true;
    }

    public class Rigidbody2D : Component { }

    public class Collision { }

    public static class Physics
    {
        internal static HashSet<KeyValuePair<Collider, Collider>> s_Pairs = new HashSet<KeyValuePair<Collider, Collider>>();

        static List<Collider> Colliders()
        {
            var list = new List<Collider>();
            foreach (var go in Player.AllActive())
                foreach (var c in go.m_Components) if (c is Collider col) { col.Cache(); list.Add(col); }
            return list;
        }

        // Layer i is bit i of the mask, as in Unity; by default all layers.
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            var hits = new List<Collider>();
            foreach (var c in Colliders())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Overlaps(position, radius)) hits.Add(c);
            return hits.ToArray();
        }

        // Each frame: OnTriggerEnter / Stay / Exit between overlapping colliders where one is a
        // trigger or has a Rigidbody, to both objects (and to a Rigidbody's object above them).
        // Colliders of one Rigidbody never touch each other.
        internal static void Step()
        {
            var all = Colliders();
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (a.gameObject == b.gameObject || (a.m_Rb != null && a.m_Rb == b.m_Rb)) continue;
                    // In this stub, a trigger alone or a Rigidbody alone is enough. In Unity, a
                    // trigger message needs a trigger and at least one Rigidbody, and two solid
                    // colliders get collision messages instead.
                    if (!(a.isTrigger || b.isTrigger || a.m_Rb != null || b.m_Rb != null)) continue;
                    if (!a.Overlaps(b)) continue;
                    var pair = new KeyValuePair<Collider, Collider>(a, b);
                    now.Add(pair);
                    Notify(pair, s_Pairs.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
                }
            foreach (var pair in s_Pairs)
                if (!now.Contains(pair) && pair.Key && pair.Value
                    && pair.Key.gameObject.activeInHierarchy && pair.Value.gameObject.activeInHierarchy)
                    Notify(pair, "OnTriggerExit");
            s_Pairs = now;
        }

        static void Notify(KeyValuePair<Collider, Collider> pair, string message)
        {
            Send(pair.Key, pair.Value, message);
            Send(pair.Value, pair.Key, message);
        }

        static void Send(Collider self, Collider other, string message)
        {
            if (!self) return;
            var targets = new List<GameObject> { self.gameObject };
            var rb = self.m_Rb;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (var go in targets)
                foreach (var mb in go.GetComponents<MonoBehaviour>())
                    if (mb.isActiveAndEnabled && !mb.m_Destroyed) Player.Send(mb, message, other);
        }
    }
}
