// Stands in for Unity's engine: the player loop (scene, messages in Unity's order, destroy) and the host API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<Object> s_pendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();
        private static float s_fixedAccumulator;

        public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static Vector3 Acceleration;
        public static Vector3 MousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        public static bool Online = true;

        public static void Reset(string persistentDataPath)
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.m_destroyed && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (GameObject go in s_objects)
            {
                go.m_destroyed = true;
            }
            s_objects.Clear();
            s_pendingDestroy.Clear();
            AndroidJavaObject.PendingVideo = null;
            Coroutines.Clear();
            Resources.Clear();
            Time.Reset();
            Input.Reset();
            s_fixedAccumulator = 0f;
            Acceleration = Vector3.zero;
            Online = true;
            Directory.CreateDirectory(persistentDataPath);
            Application.persistentDataPath = persistentDataPath;
            PlayerPrefs.Load();
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Frame();
            }
        }

        public static void RunSeconds(float seconds) => RunFrames(Mathf.CeilToInt(seconds / Time.Step - 1e-3f));

        public static void PressMouse() => Input.s_pending.Add(KeyCode.Mouse0);

        public static void PressKey(KeyCode key) => Input.s_pending.Add(key);

        public static GameObject Find(string name) => GameObject.Find(name);

        public static void Pause(bool paused) => Broadcast("OnApplicationPause", paused);

        public static void TriggerEnter2D(GameObject a, GameObject b) => Physics("OnTriggerEnter2D", a, b, null);

        public static void TriggerExit2D(GameObject a, GameObject b) => Physics("OnTriggerExit2D", a, b, null);

        public static void TriggerStay2D(GameObject a, GameObject b) => Physics("OnTriggerStay2D", a, b, null);

        public static void CollisionEnter2D(GameObject a, GameObject b, Vector2 relativeVelocity = default) => Physics("OnCollisionEnter2D", a, b, relativeVelocity);

        // Builds the scene root as Unity loads it: a GameObject carrying rootType, fields filled as a prefab's, then active.
        public static GameObject LoadSceneRoot(Type rootType, string descriptionPath = null)
        {
            GameObject prefab = PrefabBuilder.Build(descriptionPath ?? rootType.Name, rootType);
            return ((Component)Cloner.Instantiate(prefab.GetComponent(rootType), null, false, prefab.name)).gameObject;
        }

        private static void Physics(string message, GameObject a, GameObject b, Vector2? velocity)
        {
            Collider2D ca = a.GetComponent<Collider2D>() ?? a.AddComponent<Collider2D>();
            Collider2D cb = b.GetComponent<Collider2D>() ?? b.AddComponent<Collider2D>();
            Send(a, message, velocity == null ? cb : new Collision2D(cb, velocity.Value));
            Send(b, message, velocity == null ? ca : new Collision2D(ca, -velocity.Value));
        }

        // Physics messages reach disabled behaviours too, as in Unity.
        private static void Send(GameObject go, string message, object arg)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour mb in go.m_components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo m = FindMessage(mb.GetType(), message);
                if (m != null)
                {
                    Call(mb, m, m.GetParameters().Length == 0 ? null : new[] { arg });
                }
            }
        }

        private static void Broadcast(string message, object arg = null)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                MethodInfo m;
                if (mb.m_started && mb.isActiveAndEnabled && (m = FindMessage(mb.GetType(), message)) != null)
                {
                    Call(mb, m, arg == null ? null : new[] { arg });
                }
            }
        }

        private static List<MonoBehaviour> Behaviours() => s_objects.SelectMany(g => g.m_components.OfType<MonoBehaviour>()).ToList();

        private static void Frame()
        {
            Time.Advance();
            Input.BeginFrame();
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.m_started && !mb.m_destroyed && mb.isActiveAndEnabled)
                {
                    mb.m_started = true;
                    Call(mb, FindMessage(mb.GetType(), "Start"), null);
                }
            }
            s_fixedAccumulator += Time.deltaTime;
            while (Time.fixedDeltaTime > 0f && s_fixedAccumulator >= Time.fixedDeltaTime)
            {
                s_fixedAccumulator -= Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
            }
            Broadcast("Update");
            Coroutines.Run(false);
            Broadcast("LateUpdate");
            Broadcast("OnGUI");
            Coroutines.Run(true);
            // What OnDestroy queues during the pass is destroyed in it too, as in Unity.
            while (s_pendingDestroy.Count > 0)
            {
                Object o = s_pendingDestroy[0];
                s_pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static IEnumerable<GameObject> SceneObjects() => s_objects.ToArray();

        internal static void Register(GameObject go) => s_objects.Add(go);

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (!s_messages.TryGetValue((type, name), out MethodInfo found))
            {
                for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1).OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
                }
                s_messages[(type, name)] = found;
            }
            return found;
        }

        internal static void Call(MonoBehaviour mb, MethodInfo method, object[] args)
        {
            if (method == null)
            {
                return;
            }
            try
            {
                if (method.Invoke(mb, args) is IEnumerator routine)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static object ConvertArg(object value, Type type)
        {
            if (value is string s && type != typeof(string) && type != typeof(object))
            {
                // An object argument (as a button's inspector call gives) is named by its active object.
                if (typeof(Component).IsAssignableFrom(type))
                {
                    return GameObject.Find(s)?.GetComponent(type);
                }
                return type.IsEnum ? Enum.Parse(type, s, true) : Convert.ChangeType(s, type, System.Globalization.CultureInfo.InvariantCulture);
            }
            return value;
        }

        private static void Message(MonoBehaviour mb, string name) => Call(mb, FindMessage(mb.GetType(), name), null);

        // Awake and OnEnable for every behaviour that is now active in the hierarchy.
        private static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour mb in go.m_components.OfType<MonoBehaviour>().ToArray())
            {
                Wake(mb);
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                Activate(child.gameObject);
            }
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (mb.m_destroyed || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                Message(mb, "Awake");
            }
            if (mb.m_enabled && !mb.m_live && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_live = true;
                Message(mb, "OnEnable");
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour mb in go.m_components.OfType<MonoBehaviour>().ToArray())
            {
                Coroutines.Stop(mb, c => true);
                if (mb.m_live)
                {
                    mb.m_live = false;
                    Message(mb, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                if (child.gameObject.m_activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (go.activeInHierarchy && !wasActive)
            {
                Activate(go);
            }
            else if (!go.activeInHierarchy && wasActive)
            {
                Deactivate(go);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Wake(mb);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour mb && mb.m_awoken && mb.gameObject.activeInHierarchy)
            {
                if (mb.m_enabled)
                {
                    Wake(mb);
                }
                else if (mb.m_live)
                {
                    mb.m_live = false;
                    Message(mb, "OnDisable");
                }
            }
        }

        internal static void Destroy(Object obj, bool immediate)
        {
            if (!obj)
            {
                return;
            }
            if (immediate)
            {
                DestroyNow(obj);
            }
            else if (!s_pendingDestroy.Contains(obj))
            {
                s_pendingDestroy.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if ((obj as GameObject ?? (obj as Component)?.gameObject)?.m_isAsset == true)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
                return;
            }
            if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Coroutines.Stop(mb, x => true);
                    Coroutines.CancelInvokes(mb);
                    if (mb.m_live)
                    {
                        mb.m_live = false;
                        Message(mb, "OnDisable");
                    }
                    if (mb.m_awoken)
                    {
                        Message(mb, "OnDestroy");
                    }
                }
                c.m_destroyed = true;
                c.gameObject.m_components.Remove(c);
                return;
            }
            if (obj is GameObject go)
            {
                var all = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
                if (go.activeInHierarchy)
                {
                    Deactivate(go);
                }
                foreach (GameObject g in all)
                {
                    foreach (MonoBehaviour mb in g.m_components.OfType<MonoBehaviour>().ToArray())
                    {
                        Coroutines.Stop(mb, x => true);
                        Coroutines.CancelInvokes(mb);
                        if (mb.m_awoken && !mb.m_destroyed)
                        {
                            Message(mb, "OnDestroy");
                        }
                    }
                }
                foreach (GameObject g in all)
                {
                    g.m_destroyed = true;
                    g.m_components.ForEach(x => x.m_destroyed = true);
                    s_objects.Remove(g);
                }
                go.transform.parent?.m_children.Remove(go.transform);
                return;
            }
            obj.m_destroyed = true;
        }
    }
}
