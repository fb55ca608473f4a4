// Stand-in for UnityEngine.Object (Unity engine): names, instantiation, destruction, and Unity's null:
// a destroyed object converts to false and compares equal to null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Instance ids count up from a large negative number and also serve as hash codes. Equals
    /// gives false for anything that is not an Object, and two distinct objects, live or destroyed,
    /// never compare equal. Destroy and DestroyImmediate pass only live objects on to Engine,
    /// Destroy with a due time of Time.time plus the delay. FindObjectsOfType lists only objects
    /// active in the hierarchy.
    /// </summary>
    public class Object
    {
        // Negative, as Unity numbers the objects made at run time, in the order they are made.
        private static int s_nextId = -1000000000;
        private int m_instanceId = s_nextId++;
        private string m_name = "";
        internal bool m_destroyed;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public int GetInstanceID()
        {
            return m_instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object))
                return false;
            return this == o;
        }

        public override int GetHashCode()
        {
            return m_instanceId;
        }

        private static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null))
                return !IsAlive(b);
            if (ReferenceEquals(b, null))
                return !IsAlive(a);
            return false;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return IsAlive(o);
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, position, rotation);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj)
                Engine.QueueDestroy(obj, Time.time + t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
                Engine.DestroyNow(obj);
        }

        // Keeps a root object (with its children) across scene loads; on an object under a parent it does nothing,
        // as in Unity: the object goes with its scene's root.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
                go = ((Component)target).gameObject;
            if (go != null && go.transform.parent == null)
                go.m_dontDestroyOnLoad = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsAssignableFrom(typeof(GameObject)))
                    found.Add(go);
                foreach (Component c in go.m_components)
                {
                    if (type.IsInstanceOfType(c))
                        found.Add(c);
                }
            }
            return found.ToArray();
        }
    }
}
