// Stand-in for UnityEngine.Physics, RaycastHit and Collision (Unity engine): casts and overlaps tested against
// the world bounds of every enabled collider on an active object, honouring layer masks. Casts, as in Unity,
// miss the colliders they start inside. Each fixed frame the contact messages are sent for the colliders whose
// bounds overlap, by Unity's rules. No simulation: nothing moves, bounces or is pushed apart.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        private Collider m_collider;
        private Vector3 m_point;
        private float m_distance;

        internal RaycastHit(Collider collider, Vector3 point, float distance)
        {
            m_collider = collider;
            m_point = point;
            m_distance = distance;
        }

        public Collider collider { get { return m_collider; } }
        public Transform transform { get { return m_collider != null ? m_collider.transform : null; } }
        public Vector3 point { get { return m_point; } }
        public float distance { get { return m_distance; } }
    }

    public class Collision
    {
        private GameObject m_gameObject;

        internal Collision(GameObject gameObject)
        {
            m_gameObject = gameObject;
        }

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        private static HashSet<KeyValuePair<Collider, Collider>> s_touching = new HashSet<KeyValuePair<Collider, Collider>>();
        private static Dictionary<Collider, Bounds> s_bounds = new Dictionary<Collider, Bounds>(ReferenceEqualityComparer.Instance);
        private static int s_boundsChanges = -1;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = Cast(ray.origin, ray.direction, Vector3.zero, distance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray.origin, ray.direction, Vector3.zero, distance, layerMask).ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, Vector3.zero, distance, layerMask).ToArray();
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, new Vector3(radius, radius, radius), distance, layerMask).ToArray();
        }

        // The capsule's sweep: its segment's box grown by the radius, swept from the segment's middle.
        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector3 half = (point2 - point1) * 0.5f;
            Vector3 grow = new Vector3(System.Math.Abs(half.x) + radius, System.Math.Abs(half.y) + radius, System.Math.Abs(half.z) + radius);
            return Cast(point1 + half, direction, grow, distance, layerMask).ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
            {
                Bounds b = BoundsOf(c);
                Vector3 lo = b.min;
                Vector3 hi = b.max;
                Vector3 closest = new Vector3(Clamp(position.x, lo.x, hi.x), Clamp(position.y, lo.y, hi.y), Clamp(position.z, lo.z, hi.z));
                if ((closest - position).sqrMagnitude <= radius * radius)
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        // A ray (or a box swept along it, grown by the given half-size) against each collider's bounds, nearest first.
        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, Vector3 grow, float distance, int layerMask)
        {
            Ray ray = new Ray(origin, direction);
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask))
            {
                Bounds b = BoundsOf(c);
                b.extents = b.extents + grow;
                float d;
                if (b.Contains(origin) || !b.IntersectRay(ray, out d) || d > distance)
                {
                    continue;
                }
                hits.Add(new RaycastHit(c, ray.GetPoint(d), d));
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // The fixed frame's contacts, as Unity sends them: pairs of colliders whose bounds overlap, with a rigidbody
        // on one side and not the same one on both. A trigger on either side gives OnTriggerEnter, then
        // OnTriggerStay each frame, and OnTriggerExit once apart; two solid colliders give OnCollisionEnter.
        // Both objects get the message, with the other's collider (or the collision with the other's object).
        internal static void SendContacts()
        {
            List<Collider> all = Colliders(AllLayers);
            Bounds[] bounds = new Bounds[all.Count];
            Rigidbody[] bodies = new Rigidbody[all.Count];
            for (int i = 0; i < all.Count; i++)
            {
                bounds[i] = BoundsOf(all[i]);
                bodies[i] = all[i].attachedRigidbody;
            }
            HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = 0; j < all.Count && bodies[i] != null; j++)
                {
                    if ((bodies[j] == null || j > i) && bodies[j] != bodies[i] && bounds[i].Intersects(bounds[j]))
                        touching.Add(Pair(all[i], all[j]));
                }
            }
            foreach (KeyValuePair<Collider, Collider> pair in touching)
            {
                bool trigger = pair.Key.isTrigger || pair.Value.isTrigger;
                if (!s_touching.Contains(pair))
                    Send(pair, trigger ? "OnTriggerEnter" : "OnCollisionEnter");
                else if (trigger)
                    Send(pair, "OnTriggerStay");
            }
            foreach (KeyValuePair<Collider, Collider> pair in s_touching)
            {
                if (!touching.Contains(pair) && (pair.Key.isTrigger || pair.Value.isTrigger))
                    Send(pair, "OnTriggerExit");
            }
            s_touching = touching;
        }

        private static KeyValuePair<Collider, Collider> Pair(Collider a, Collider b)
        {
            return a.GetInstanceID() < b.GetInstanceID() ? new KeyValuePair<Collider, Collider>(a, b) : new KeyValuePair<Collider, Collider>(b, a);
        }

        private static void Send(KeyValuePair<Collider, Collider> pair, string message)
        {
            bool collision = message == "OnCollisionEnter";
            if (pair.Key && pair.Value)
                pair.Key.gameObject.SendMessage(message, collision ? (object)new Collision(pair.Value.gameObject) : pair.Value, SendMessageOptions.DontRequireReceiver);
            if (pair.Key && pair.Value)
                pair.Value.gameObject.SendMessage(message, collision ? (object)new Collision(pair.Key.gameObject) : pair.Key, SendMessageOptions.DontRequireReceiver);
        }

        // A collider's bounds, kept until a transform or a collider's shape changes.
        private static Bounds BoundsOf(Collider c)
        {
            if (s_boundsChanges != Transform.s_changes)
            {
                s_bounds.Clear();
                s_boundsChanges = Transform.s_changes;
            }
            Bounds b;
            if (!s_bounds.TryGetValue(c, out b))
                s_bounds[c] = b = c.bounds;
            return b;
        }

        private static List<Collider> Colliders(int layerMask)
        {
            Collider.s_all.RemoveAll(c => c.m_destroyed);
            List<Collider> found = new List<Collider>(Collider.s_all.Count);
            foreach (Collider c in Collider.s_all)
            {
                if (c.enabled && !c.gameObject.m_isAsset && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0)
                {
                    found.Add(c);
                }
            }
            return found;
        }

        private static float Clamp(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }
    }
}
