// Stands in for Unity's engine: UnityEngine.Component and Behaviour (enabled, OnEnable/OnDisable).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;

        public Transform transform => m_gameObject?.transform;

        public override string name
        {
            get => m_gameObject?.name;
            set => m_gameObject.name = value;
        }

        public string tag
        {
            get => m_gameObject.tag;
            set => m_gameObject.tag = value;
        }

        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled != value)
                {
                    m_enabled = value;
                    EngineHost.EnabledChanged(this);
                }
            }
        }

        public bool isActiveAndEnabled => m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy;
    }
}
