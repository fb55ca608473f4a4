// Stand-in for UnityEngine.Transform (Unity engine): parent and children, local and world position,
// rotation and scale, Find by name or path.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// World position, rotation and scale are worked out on each read by walking up the parents,
    /// and every setter stores local values. Setting parent keeps world position and rotation but
    /// not world scale, where Unity also adjusts the local scale. SetParentLocal attaches without
    /// keeping anything or reporting an activity change. Enumeration runs over a copy of the child
    /// list. Find follows a slash path one name at a time, taking the first child with each name.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        private Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();
        // Counts every change of any transform (or collider shape): while it stands, Physics keeps the bounds.
        internal static int s_changes;

        private Vector3 m_localPosition = Vector3.zero;
        private Quaternion m_localRotation = Quaternion.identity;
        private Vector3 m_localScale = Vector3.one;

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; s_changes++; }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { m_localRotation = value; s_changes++; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; s_changes++; }
        }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); s_changes++; }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; s_changes++; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Transform parent
        {
            get { return m_parent; }
            set
            {
                if (value == m_parent)
                    return;
                bool wasActive = gameObject.activeInHierarchy;
                Vector3 pos = position;
                Quaternion rot = rotation;
                if (m_parent != null)
                    m_parent.m_children.Remove(this);
                m_parent = value;
                s_changes++;
                if (m_parent != null)
                    m_parent.m_children.Add(this);
                position = pos;
                rotation = rot;
                Engine.ActiveChanged(gameObject, wasActive);
            }
        }

        internal void SetParentLocal(Transform parent)
        {
            m_parent = parent;
            s_changes++;
            if (parent != null)
                parent.m_children.Add(this);
        }

        public Transform root
        {
            get { return m_parent == null ? this : m_parent.root; }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return m_children.ToArray().GetEnumerator();
        }

        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.m_children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                    return null;
                current = next;
            }
            return current;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, point);
            return m_parent == null ? local : m_parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = m_parent == null ? point : m_parent.InverseTransformPoint(point);
            p = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
            return new Vector3(Divide(p.x, m_localScale.x), Divide(p.y, m_localScale.y), Divide(p.z, m_localScale.z));
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public void Rotate(Vector3 eulerAngles)
        {
            m_localRotation = m_localRotation * Quaternion.Euler(eulerAngles);
            s_changes++;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir != Vector3.zero)
                rotation = Quaternion.LookRotation(dir);
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position);
        }

    }
}
