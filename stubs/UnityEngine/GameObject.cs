// Stand-in for the Unity engine's GameObject: a list of components (the first one is its
// Transform, a RectTransform so that UI code finds one), activation and lookup.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_components = new List<Component>();
        [NonSerialized] internal bool m_activeSelf = true;
        [NonSerialized] internal bool m_isAsset;
        [NonSerialized] private Transform m_transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_transform = new RectTransform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            Engine.Register(this);
            foreach (Type type in components)
                AddComponent(type);
        }

        internal GameObject(bool bare)
        {
        }

        /// <summary>
        /// A prefab asset and everything under it: no messages, not in the scene's lists.
        /// </summary>
        internal bool IsAsset
        {
            get
            {
                Transform t = m_transform;
                while (t.parent != null)
                    t = t.parent;
                return t.gameObject.m_isAsset;
            }
        }

        internal void SetTransform(Transform transform)
        {
            m_transform = transform;
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted as a tag here and CompareTag just compares strings, while Unity
        /// throws when a tag that is not defined is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool isStatic { get; set; }

        public bool CompareTag(string value)
        {
            return tag == value;
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed || IsAsset)
                    return false;
                for (Transform t = m_transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.m_activeSelf)
                        return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
                return;
            m_activeSelf = value;
            Engine.Activate(this);
        }

        [Obsolete]
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
                return m_transform;
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.m_gameObject = this;
            m_components.Add(component);
            Engine.Activate(this, component);
            return component;
        }

        // ---- GetComponent ----

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            return m_components.FirstOrDefault(c => !c.m_destroyed && c.GetType().Name == type);
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            return m_components.Where(c => !c.m_destroyed && c is T).Cast<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return m_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return EnumerateTree(this, includeInactive).SelectMany(g => g.GetComponents(type)).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return EnumerateTree(this, includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return EnumerateTree(this, includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
        }

        /// <summary>
        /// Every ancestor is searched here, whether or not it is active; by default Unity's
        /// GetComponentInParent skips inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        /// <summary>
        /// includeInactive is ignored, so components on inactive parents are always returned,
        /// unlike Unity, which leaves them out when the flag is false.
        /// </summary>
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            for (Transform t = m_transform; t != null; t = t.parent)
                result.AddRange(t.gameObject.GetComponents<T>());
            return result.ToArray();
        }

        internal static IEnumerable<GameObject> EnumerateTree(GameObject root, bool includeInactive)
        {
            if (!includeInactive && !root.m_activeSelf)
                yield break;
            yield return root;
            foreach (Transform child in root.m_transform.m_children.ToList())
            {
                foreach (GameObject g in EnumerateTree(child.gameObject, includeInactive))
                    yield return g;
            }
        }

        // ---- Messages ----

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_components.ToList())
            {
                if (c is MonoBehaviour && Engine.SendMessage(c, methodName, value))
                    received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// options is ignored: every object gets DontRequireReceiver, so no error is logged even
        /// when nothing receives the message, whereas Unity logs one under RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (GameObject g in EnumerateTree(this, false).ToList())
                g.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }

        // ---- Find ----

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.Trim('/').Split('/');
                foreach (GameObject root in Engine.Roots())
                {
                    if (root.name != parts[0] || !root.activeInHierarchy)
                        continue;
                    Transform t = root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (parts.Length == 1)
                        return root;
                    if (t != null && t.gameObject.activeInHierarchy)
                        return t.gameObject;
                }
                return null;
            }
            return Engine.AllGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.AllGameObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.AllGameObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }

        /// <summary>
        /// Only a named empty object with its RectTransform is made here; Unity's primitive also
        /// gets a mesh, a renderer and a collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            return new GameObject(type.ToString());
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public enum PrimitiveType
    {
        Sphere,
        Capsule,
        Cylinder,
        Cube,
        Plane,
        Quad
    }
}
