// Stands in for Unity's engine: UnityEngine.Object (null once destroyed, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public class Object
    {
        private string m_name = "";
        internal bool m_destroyed;

        public HideFlags hideFlags;

        public virtual string name
        {
            get => m_name;
            set => m_name = value;
        }

        /// <summary>
        /// A runtime hash code can repeat for two live objects, while Unity gives each object its
        /// own instance id.
        /// </summary>
        public int GetInstanceID() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public override bool Equals(object other) => other is Object o ? this == o : (other == null && !this);

        public override int GetHashCode() => GetInstanceID();

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false);

        public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false);

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Instantiate(original, parent, instantiateInWorldSpace);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Instantiate(original, parent, worldPositionStays);

        public static void Destroy(Object obj) => EngineHost.Destroy(obj, false);

        public static void DestroyImmediate(Object obj) => EngineHost.Destroy(obj, true);

        /// <summary>
        /// The empty body does nothing, while Unity keeps the target alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in EngineHost.SceneObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsAssignableFrom(typeof(GameObject)))
                {
                    found.Add(go);
                }
                foreach (Component c in go.m_components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            return found.ToArray();
        }
    }
}
