// Stands in for Unity's engine: the prefab loader (JSON descriptions, blank prefabs, serialized fields left as Unity leaves them).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class PrefabBuilder
    {
        private static List<Type> s_types;
        private static int s_assemblyCount;
        private static readonly HashSet<(object, FieldInfo)> s_set = new HashSet<(object, FieldInfo)>();

        internal static void Clear() => s_set.Clear();

        internal static GameObject Build(string path, Type fallbackType = null)
        {
            if (Resources.TryCached(path, out Object cached))
            {
                return (GameObject)cached;
            }
            string name = Path.GetFileName(path);
            JObject desc = ReadDescription(path) ?? new JObject();
            Type type = FindComponentType(name, typeof(MonoBehaviour)) ?? fallbackType;
            var built = new List<(GameObject, JObject)>();
            GameObject root = BuildObject(desc, null, name, type, built);
            Resources.Cache(path, root);
            foreach (var (go, d) in built)
            {
                if (d["fields"] is JObject fields)
                {
                    foreach (var p in fields)
                    {
                        SetField(go, p.Key, p.Value, root);
                    }
                }
            }
            foreach (var (go, _) in built)
            {
                Fill(go, 0);
            }
            return root;
        }

        internal static void FillAsset(Object asset, string path)
        {
            JObject desc = ReadDescription(path);
            if (desc != null && (desc["fields"] ?? desc) is JObject fields)
            {
                foreach (var p in fields)
                {
                    FieldInfo f = Cloner.AllFields(asset.GetType()).FirstOrDefault(x => x.Name == p.Key);
                    f?.SetValue(asset, Convert(p.Value, f.FieldType, null));
                }
            }
        }

        private static JObject ReadDescription(string path)
        {
            string file = Path.Combine(EngineHost.ResourcesRoot, path + ".json");
            return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : null;
        }

        private static GameObject BuildObject(JObject d, Transform parent, string name, Type type, List<(GameObject, JObject)> built)
        {
            var go = new GameObject((string)d["name"] ?? name, true);
            go.m_activeSelf = (bool?)d["active"] ?? true;
            go.tag = (string)d["tag"] ?? go.tag;
            go.transform.SetParent(parent, false);
            built.Add((go, d));
            if (d["components"] is JArray names)
            {
                foreach (string n in names)
                {
                    Type t = FindComponentType(n, typeof(Component));
                    if (t == null)
                    {
                        Debug.LogError("Prefab " + go.name + ": no component type " + n);
                    }
                    else
                    {
                        AddComponent(go, t);
                    }
                }
            }
            else if (type != null)
            {
                AddComponent(go, type);
            }
            if (d["children"] is JArray children)
            {
                foreach (JObject c in children)
                {
                    BuildObject(c, go.transform, "GameObject", null, built);
                }
            }
            return go;
        }

        // AddComponent without messages, with the components that [RequireComponent] asks for.
        internal static Component AddComponent(GameObject go, Type type)
        {
            // Only the first type of each RequireComponent is read here, while Unity also adds the
            // second and third types that the attribute can name.
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (go.GetComponent(r.m_Type0) == null)
                {
                    AddComponent(go, r.m_Type0);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            go.AddInternal(c);
            return c;
        }

        private static void SetField(GameObject go, string fieldName, JToken value, GameObject root)
        {
            foreach (Component c in go.m_components)
            {
                FieldInfo f = Cloner.AllFields(c.GetType()).FirstOrDefault(x => x.Name == fieldName);
                if (f != null)
                {
                    f.SetValue(c, Convert(value, f.FieldType, root));
                    s_set.Add((c, f));
                    return;
                }
            }
            Debug.LogError("Prefab " + go.name + ": no field " + fieldName);
        }

        private static object Convert(JToken value, Type type, GameObject root)
        {
            if (value.Type == JTokenType.String && ((string)value).StartsWith("@"))
            {
                string s = (string)value;
                if (s.StartsWith("@prefab:"))
                {
                    return Resources.Load(s.Substring(8), type);
                }
                if (s.StartsWith("@child:"))
                {
                    Transform t = s.Length == 7 ? root.transform : root.transform.Find(s.Substring(7));
                    return t == null ? null : type == typeof(GameObject) ? t.gameObject : (object)t.GetComponent(type);
                }
            }
            if (value is JArray items && (type.IsArray || typeof(IList).IsAssignableFrom(type)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JToken item in items)
                {
                    list.Add(Convert(item, element, root));
                }
                if (!type.IsArray)
                {
                    return list;
                }
                var array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            return value.ToObject(type);
        }

        // Leaves the serialized fields the description does not set as Unity's loader does.
        private static void Fill(GameObject go, int depth)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                foreach (FieldInfo f in Cloner.AllFields(c.GetType()))
                {
                    if (Cloner.IsSerialized(f, false) && !s_set.Contains((c, f)) && f.GetValue(c) == null)
                    {
                        f.SetValue(c, Default(f, go, depth));
                    }
                }
            }
        }

        private static object Default(FieldInfo f, GameObject go, int depth)
        {
            Type t = f.FieldType;
            if (t == typeof(string))
            {
                return "";
            }
            if (t.IsArray)
            {
                return Array.CreateInstance(t.GetElementType(), 0);
            }
            if (!typeof(Object).IsAssignableFrom(t))
            {
                object o = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                // Plain nested values stop being filled after 8 levels here, while Unity's
                // serializer goes 10 levels deep.
                if (!t.IsGenericType && depth < 8)
                {
                    FillPlain(o, go, depth + 1);
                }
                return o;
            }
            string label = f.Name.StartsWith("m_") ? f.Name.Substring(2) : f.Name;
            // Unity leaves an unset component reference null; here it is filled from a prefab
            // built for a subclass named after the field, or else from the nearest parent that has
            // such a component.
            if (typeof(Component).IsAssignableFrom(t) && !typeof(Transform).IsAssignableFrom(t))
            {
                Type sub = AllTypes().FirstOrDefault(x => x.IsSubclassOf(t) && string.Equals(x.Name, label, StringComparison.OrdinalIgnoreCase));
                if (sub != null)
                {
                    return Build(FindDescriptionPath(sub.Name) ?? sub.Name, sub).GetComponent(t);
                }
                for (Transform p = go.transform.parent; p != null; p = p.parent)
                {
                    if (p.GetComponent(t) != null)
                    {
                        return p.GetComponent(t);
                    }
                }
            }
            if (!typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject))
            {
                // Unity leaves an unset asset reference null; here a new instance named after the
                // field is made unless the type is abstract.
                Object asset = t.IsAbstract ? null : typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : (Object)Activator.CreateInstance(t, true);
                if (asset != null)
                {
                    asset.name = f.Name;
                }
                return asset;
            }
            if (t.IsAbstract || depth > 20)
            {
                return null;
            }
            // Unity leaves an unset GameObject or component reference null; here a child object
            // named after the field is found or made, and it is given the component.
            Transform existing = go.transform.Find(f.Name);
            GameObject child = existing != null ? existing.gameObject : new GameObject(f.Name, true);
            child.transform.SetParent(go.transform, false);
            if (t == typeof(GameObject))
            {
                return child;
            }
            Component result = child.GetComponent(t) ?? AddComponent(child, t);
            if (existing == null)
            {
                Fill(child, depth + 1);
            }
            return result;
        }

        private static void FillPlain(object o, GameObject go, int depth)
        {
            foreach (FieldInfo f in Cloner.AllFields(o.GetType()))
            {
                if (Cloner.IsSerialized(f, false) && f.GetValue(o) == null && !typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    f.SetValue(o, Default(f, go, depth));
                }
            }
        }

        private static string FindDescriptionPath(string name)
        {
            if (!Directory.Exists(EngineHost.ResourcesRoot))
            {
                return null;
            }
            string file = Directory.GetFiles(EngineHost.ResourcesRoot, name + ".json", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal).FirstOrDefault();
            return file == null ? null : Path.ChangeExtension(Path.GetRelativePath(EngineHost.ResourcesRoot, file), null).Replace('\\', '/');
        }

        private static IEnumerable<Type> AllTypes()
        {
            Assembly[] loaded = AppDomain.CurrentDomain.GetAssemblies();
            if (s_types == null || loaded.Length != s_assemblyCount)
            {
                foreach (Assembly a in loaded.ToArray())
                {
                    foreach (AssemblyName r in a.GetReferencedAssemblies())
                    {
                        try
                        {
                            Assembly.Load(r);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                loaded = AppDomain.CurrentDomain.GetAssemblies();
                s_assemblyCount = loaded.Length;
                s_types = loaded.SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        return e.Types.Where(x => x != null).ToArray();
                    }
                }).Where(x => typeof(Object).IsAssignableFrom(x) && !x.IsGenericTypeDefinition && !x.Name.Contains('<')).ToList();
            }
            return s_types;
        }

        private static Type FindComponentType(string name, Type baseType)
        {
            var candidates = AllTypes().Where(x => baseType.IsAssignableFrom(x) && !x.IsAbstract && !typeof(Transform).IsAssignableFrom(x)).ToList();
            return candidates.FirstOrDefault(x => x.FullName == name)
                ?? candidates.FirstOrDefault(x => x.Name == name)
                ?? candidates.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
