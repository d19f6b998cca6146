/*
 * Gives each subclass T one shared instance, either found in the scene or created on demand, and
 * keeps it across scene loads. Instance and Awake both go through EnsureInit, whichever comes
 * first, so Init runs once per object. OnDestroy clears the static slot, so the next Instance
 * access finds or builds a fresh instance.
 */
using UnityEngine;

namespace Core.Utils
{
    public abstract class MonoSingleton<T> : BaseBehaviour where T : MonoSingleton<T>
    {
        private static T s_instance;
        private bool m_initialised;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    T[] found = FindObjectsOfType<T>();
                    // Only the first component found is used. A newly created GameObject runs
                    // Awake inside AddComponent, so EnsureInit has already run by the time the
                    // next line calls it.
                    T instance = found.Length > 0 ? found[0] : new GameObject(typeof(T).Name).AddComponent<T>();
                    instance.EnsureInit();
                    s_instance = instance;
                }
                return s_instance;
            }
        }

        public void Touch()
        {
        }

        protected virtual void Init()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            EnsureInit();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        private void EnsureInit()
        {
            if (m_initialised)
            {
                return;
            }
            m_initialised = true;
            if (s_instance == null)
            {
                s_instance = (T)this;
            }
            DontDestroyOnLoad(gameObject);
            Init();
        }
    }
}
