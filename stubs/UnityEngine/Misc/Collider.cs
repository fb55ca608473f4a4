// Stand-in for UnityEngine.Collider, BoxCollider, CapsuleCollider and Rigidbody (Unity engine): the shapes'
// sizes (capsules upright), the trigger flag, the rigidbody they belong to, and their world bounds (the box
// around the shape's transformed corners) that Physics tests against. Rigidbody holds its settings; nothing is
// simulated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        // Every collider made (prefabs' too), in the order made: what Physics tests against.
        internal static List<Collider> s_all = new List<Collider>();

        private bool m_enabled = true;
        private bool m_isTrigger;

        public Collider()
        {
            s_all.Add(this);
        }

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_isTrigger; }
            set { m_isTrigger = value; }
        }

        // The rigidbody on the collider's object or the nearest parent: the body the collider moves with.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null)
                        return body;
                }
                return null;
            }
        }

        // The box around the transformed shape: its transformed centre, grown by its three transformed half-axes.
        public Bounds bounds
        {
            get
            {
                Vector3 half = LocalSize * 0.5f;
                Vector3 center = transform.TransformPoint(LocalCenter);
                Vector3 x = transform.TransformPoint(LocalCenter + new Vector3(half.x, 0f, 0f)) - center;
                Vector3 y = transform.TransformPoint(LocalCenter + new Vector3(0f, half.y, 0f)) - center;
                Vector3 z = transform.TransformPoint(LocalCenter + new Vector3(0f, 0f, half.z)) - center;
                Vector3 extents = new Vector3(Abs(x.x) + Abs(y.x) + Abs(z.x), Abs(x.y) + Abs(y.y) + Abs(z.y), Abs(x.z) + Abs(y.z) + Abs(z.z));
                return new Bounds(center, extents * 2f);
            }
        }

        private static float Abs(float value)
        {
            return value < 0f ? -value : value;
        }

        internal virtual Vector3 LocalCenter
        {
            get { return Vector3.zero; }
        }

        internal virtual Vector3 LocalSize
        {
            get { return Vector3.zero; }
        }
    }

    public class BoxCollider : Collider
    {
        private Vector3 m_center = Vector3.zero;
        private Vector3 m_size = Vector3.one;

        public Vector3 center
        {
            get { return m_center; }
            set { m_center = value; Transform.s_changes++; }
        }

        public Vector3 size
        {
            get { return m_size; }
            set { m_size = value; Transform.s_changes++; }
        }

        internal override Vector3 LocalCenter
        {
            get { return m_center; }
        }

        internal override Vector3 LocalSize
        {
            get { return m_size; }
        }
    }

    public class CapsuleCollider : Collider
    {
        private Vector3 m_center = Vector3.zero;
        private float m_radius = 0.5f;
        private float m_height = 2f;

        public Vector3 center
        {
            get { return m_center; }
            set { m_center = value; Transform.s_changes++; }
        }

        public float radius
        {
            get { return m_radius; }
            set { m_radius = value; Transform.s_changes++; }
        }

        public float height
        {
            get { return m_height; }
            set { m_height = value; Transform.s_changes++; }
        }

        internal override Vector3 LocalCenter
        {
            get { return m_center; }
        }

        internal override Vector3 LocalSize
        {
            get { return new Vector3(m_radius * 2f, System.Math.Max(m_height, m_radius * 2f), m_radius * 2f); }
        }
    }

    public class Rigidbody : Component
    {
        private float m_angularDrag = 0.05f;

        public float angularDrag
        {
            get { return m_angularDrag; }
            set { m_angularDrag = value; }
        }

        // Nothing is simulated here, so a torque turns nothing.
        public void AddTorque(Vector3 torque)
        {
        }
    }
}
