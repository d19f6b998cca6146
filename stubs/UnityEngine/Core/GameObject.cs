// Stands in for Unity's engine: UnityEngine.GameObject (components, activation, Find, SendMessage).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_isAsset;
        internal bool m_destroyPending;
        private string m_tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_isAsset = asset;
            if (asset)
            {
                hideFlags = HideFlags.NotEditable;
            }
            // Every object, assets included, starts with a RectTransform here, while Unity gives a
            // new GameObject a plain Transform and only UI objects a RectTransform.
            AddInternal(new RectTransform());
            if (!asset)
            {
                EngineHost.Register(this);
            }
        }

        public Transform transform => (Transform)m_components[0];

        public GameObject gameObject => this;

        public string tag
        {
            get => m_tag;
            // Any string is stored here, while Unity throws when the tag is not defined in the
            // project's tag list.
            set => m_tag = value;
        }

        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy => !m_isAsset && !m_destroyed && m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_activeSelf = value;
            EngineHost.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            int before = m_components.Count;
            Component c = PrefabBuilder.AddComponent(this, type);
            foreach (Component added in m_components.Skip(before).ToArray())
            {
                EngineHost.ComponentAdded(added);
            }
            return c;
        }

        internal void AddInternal(Component c)
        {
            c.m_gameObject = this;
            c.hideFlags = hideFlags;
            m_components.Add(c);
        }

        public Component GetComponent(Type type) => m_components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_destroyed);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T[] GetComponents<T>() => m_components.Where(c => c is T && !c.m_destroyed).Cast<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public Component GetComponentInChildren(Type type, bool includeInactive = false) => Collect(type, includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Collect(typeof(T), includeInactive).Cast<T>().ToArray();

        private IEnumerable<Component> Collect(Type type, bool includeInactive)
        {
            var result = new List<Component>();
            CollectDown(this, type, includeInactive, result);
            return result;
        }

        private static void CollectDown(GameObject go, Type type, bool includeInactive, List<Component> result)
        {
            // At each level only the object's own flag is checked, so a search that starts below
            // an inactive parent still finds components, while Unity's search with includeInactive
            // false skips objects that are not active in the hierarchy.
            if (!includeInactive && !go.m_activeSelf)
            {
                return;
            }
            result.AddRange(go.m_components.Where(c => type.IsInstanceOfType(c) && !c.m_destroyed));
            foreach (Transform child in go.transform.m_children)
            {
                CollectDown(child.gameObject, type, includeInactive, result);
            }
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.TrimStart('/').Split('/', 2);
                return EngineHost.SceneObjects().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy)
                    .Select(g => g.transform.Find(parts[1])).FirstOrDefault(t => t != null && t.gameObject.activeInHierarchy)?.gameObject;
            }
            return EngineHost.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (MonoBehaviour mb in m_components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo m = EngineHost.FindMessage(mb.GetType(), methodName);
                if (m == null)
                {
                    continue;
                }
                received = true;
                ParameterInfo[] ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { EngineHost.ConvertArg(value, ps[0].ParameterType) };
                EngineHost.Call(mb, m, args);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }
}
