// Stand-in for Unity's GameObject (engine core): components, activation, messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_prefab;  // root of an asset (Host.NewPrefab)
        internal bool m_keep;    // DontDestroyOnLoad
        readonly Transform m_transform;

        public GameObject(string name)
        {
            this.name = name;
            m_transform = (Transform)Attach(typeof(Transform));
            Host.s_objects.Add(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted; Unity throws when the tag isn't defined in the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// No range check; Unity rejects a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get { return m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy); }
        }

        // Under a prefab made by Host.NewPrefab: never woken, updated or found.
        internal bool isAsset { get { return m_transform.root.gameObject.m_prefab; } }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            Host.RefreshTree(this);
        }

        [Obsolete("Use activeSelf, activeInHierarchy or SetActive")]
        public bool active { get { return activeInHierarchy; } }

        [Obsolete("Use SetActive")]
        public void SetActiveRecursively(bool state)
        {
            foreach (GameObject go in Tree()) go.m_activeSelf = state;
            Host.RefreshTree(this);
        }

        // This object and every descendant, depth first.
        internal List<GameObject> Tree()
        {
            List<GameObject> list = new List<GameObject>();
            AddTree(list);
            return list;
        }

        void AddTree(List<GameObject> list)
        {
            list.Add(this);
            foreach (Transform child in m_transform.m_children) child.gameObject.AddTree(list);
        }

        // Creates and attaches a component without waking it.
        internal Component Attach(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is MonoBehaviour) Host.s_behaviours.Add((MonoBehaviour)c);
            return c;
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            Component c = Attach(componentType);
            if (c is MonoBehaviour) Host.Refresh((MonoBehaviour)c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
                if (c is T) return (T)(object)c;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_components)
                if (c is T) list.Add((T)(object)c);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            foreach (GameObject go in Tree())
                if (includeInactive || go.activeInHierarchy) list.AddRange(go.GetComponents<T>());
            return list.ToArray();
        }

        // Calls the method on every MonoBehaviour of an active object, private and inherited ones included.
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy) return false;
            bool found = false;
            foreach (Component c in m_components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_destroyed) continue;
                MethodInfo m = Host.FindMessage(c.GetType(), methodName, value, true);
                if (m == null) continue;
                found = true;
                Host.Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            return found;
        }
    }
}
