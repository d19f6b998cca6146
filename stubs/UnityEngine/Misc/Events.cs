// Stands in for Unity's engine: UnityEngine.Events (run-time listeners only).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        protected List<Delegate> m_listeners = new List<Delegate>();

        /// <summary>
        /// Counts the listeners added with AddListener; Unity counts only listeners set up in the
        /// Inspector.
        /// </summary>
        public int GetPersistentEventCount() => m_listeners.Count;

        public string GetPersistentMethodName(int index)
        {
            return index >= 0 && index < m_listeners.Count ? m_listeners[index].Method.Name : string.Empty;
        }

        public void RemoveAllListeners()
        {
            m_listeners.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            m_listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            m_listeners.Remove(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in m_listeners.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            m_listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            m_listeners.Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}
