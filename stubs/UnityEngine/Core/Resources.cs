// Stands in for Unity's engine: Resources (prefabs from JSON descriptions or blank), TextAsset and ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
        /// <summary>
        /// Unlike Unity, which returns the file's raw bytes, this re-encodes the text as UTF-8.
        /// </summary>
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal static void Clear()
        {
            s_cache.Clear();
            PrefabBuilder.Clear();
        }

        internal static bool TryCached(string key, out Object asset) => s_cache.TryGetValue(key, out asset);

        internal static void Cache(string key, Object asset) => s_cache[key] = asset;

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(TextAsset))
            {
                string file = Directory.Exists(Path.GetDirectoryName(Path.Combine(EngineHost.ResourcesRoot, path)))
                    ? Directory.GetFiles(Path.GetDirectoryName(Path.Combine(EngineHost.ResourcesRoot, path)), name + ".*").FirstOrDefault()
                    : null;
                return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = name };
            }
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = PrefabBuilder.Build(path, typeof(MonoBehaviour).IsAssignableFrom(type) ? type : null);
                return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
            }
            // Unlike Unity, which returns null when no asset is at the path, any other type gets a
            // new blank instance here, which is made once per type name and path and then reused.
            string key = type.Name + ":" + path;
            if (!s_cache.TryGetValue(key, out Object asset))
            {
                asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                asset.hideFlags = HideFlags.NotEditable;
                s_cache[key] = asset;
                PrefabBuilder.FillAsset(asset, path);
            }
            return asset;
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var roots = EngineHost.SceneObjects().Concat(s_cache.Values.OfType<GameObject>().SelectMany(g => g.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject)));
            var found = roots.Distinct().SelectMany(g => g.m_components.Cast<Object>().Prepend(g)).Concat(s_cache.Values.Where(a => !(a is GameObject)))
                .Where(type.IsInstanceOfType).Distinct().ToArray();
            var result = Array.CreateInstance(type, found.Length);
            Array.Copy(found, result, found.Length);
            return (Object[])result;
        }
    }
}
