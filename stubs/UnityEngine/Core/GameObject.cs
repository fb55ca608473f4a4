// Stand-in for UnityEngine.GameObject (Unity engine): name, active flags, tag, layer, components, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A new object starts with its own Transform as its first component and is registered with
    /// Engine. Component lookups scan the list in the order components were added and return the
    /// first match or all matches. The InChildren forms walk the children depth first and skip
    /// inactive objects unless asked to include them. Find and SendMessage both go through
    /// activeInHierarchy, which also treats a parentless asset as inactive. The tag field here
    /// takes any string and layer takes any int, where Unity rejects a tag not defined in the
    /// project and a layer outside 0 to 31.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_dontDestroyOnLoad;
        internal bool m_isAsset;
        internal bool m_isPlaceholder;
        private Transform m_transform;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            Engine.Register(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public AudioSource audio
        {
            get { return GetComponent<AudioSource>(); }
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Rigidbody rigidbody
        {
            get { return GetComponent<Rigidbody>(); }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed || !m_activeSelf)
                    return false;
                Transform p = m_transform.parent;
                return p == null ? !m_isAsset : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (value == m_activeSelf)
                return;
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            Engine.ActiveChanged(this, wasActive);
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            object c = GetComponent(typeof(T));
            return c == null ? default(T) : (T)c;
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> found = new List<Component>();
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c))
                    found.Add(c);
            }
            return found.ToArray();
        }

        public T[] GetComponents<T>()
        {
            return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c);
        }

        public Component GetComponentInChildren(Type type)
        {
            if (!activeInHierarchy)
                return null;
            Component c = GetComponent(type);
            if (c != null)
                return c;
            foreach (Transform child in m_transform)
            {
                c = child.gameObject.GetComponentInChildren(type);
                if (c != null)
                    return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            object c = GetComponentInChildren(typeof(T));
            return c == null ? default(T) : (T)c;
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            CollectInChildren(type, includeInactive, found);
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c))
                    found.Add(c);
            }
            foreach (Transform child in m_transform)
                child.gameObject.CollectInChildren(type, includeInactive, found);
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy)
                return;
            bool received = false;
            foreach (Component c in m_components.ToArray())
            {
                if (c is MonoBehaviour && Engine.CallMessage((MonoBehaviour)c, methodName, value))
                    received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                bool fromRoot = name.StartsWith("/");
                string[] parts = name.Trim('/').Split(new char[] { '/' }, 2);
                foreach (GameObject go in Engine.LiveObjects())
                {
                    if (go.name != parts[0] || !go.activeInHierarchy || (fromRoot && go.transform.parent != null))
                        continue;
                    Transform t = go.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy)
                        return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                    return go;
            }
            return null;
        }
    }
}
