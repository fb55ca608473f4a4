// Stand-in for UnityEngine.Physics, RaycastHit and Collision (Unity engine): casts and overlaps tested against
// the world bounds of every enabled collider on an active object, honouring layer masks. Casts, as in Unity,
// miss the colliders they start inside. No simulation: nothing moves or collides by itself.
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
                Bounds b = c.bounds;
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
                Bounds b = c.bounds;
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

        private static List<Collider> Colliders(int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
            {
                Collider c = (Collider)o;
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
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
