// The host program's API, not Unity's: the stand-in engine's scenes, resources, prefabs and frame loop
// (see shared ENGINE.md). The input setters are in the input file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Host
    {
        public static float deltaTime = 1f / 30f;
        public static bool quit;
        // Text drawn by GUI/GUILayout in the last frame's OnGUI.
        public static readonly List<string> guiText = new List<string>();

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
        internal static readonly List<AsyncOperation> s_loads = new List<AsyncOperation>();
        internal static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static bool s_building;
        static float s_fixedTime;

        public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }

        public static void RegisterResource(string path, Object asset) { s_resources[path] = asset; }

        // A root asset: outside every scene, never woken or updated; children parented under it are assets too.
        public static GameObject NewPrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.m_prefab = true;
            return go;
        }

        public static void LoadScene(string name) { BuildScene(name, false); }

        public static IEnumerable<GameObject> SceneObjects()
        {
            return s_objects.FindAll(go => !go.m_destroyed && !go.isAsset);
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Step();
        }

        public static void Step()
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            // Counts simulated frames, not the wall clock as in Unity: 30 steps of 1/30 give 1
            // second however long they took.
            Time.realtimeSinceStartup += deltaTime;
            foreach (AsyncOperation op in s_loads.ToArray()) op.Advance();
            Phase(null);
            float dt = Time.deltaTime;
            s_fixedTime += dt;
            Time.deltaTime = Time.fixedDeltaTime;
            // The fixed step equals Host.deltaTime, not Unity's default 0.02, so at timeScale 1
            // and 1/30 there is one FixedUpdate a frame. At timeScale 0.5 the accumulator gains
            // 1/60 a frame and runs FixedUpdate every second frame. The 0.999 factor lets float
            // drift still count as a full step.
            for (; Time.fixedDeltaTime > 0 && s_fixedTime >= Time.fixedDeltaTime * 0.999f; s_fixedTime -= Time.fixedDeltaTime)
                Phase("FixedUpdate");
            Time.deltaTime = dt;
            Phase("Update");
            foreach (MonoBehaviour b in s_behaviours.ToArray())
            {
                if (b.m_destroyed || !b.gameObject.activeInHierarchy || b.gameObject.isAsset) continue;
                b.StepCoroutines();
                b.RunInvokes();
            }
            Phase("LateUpdate");
            Physics.SendMessages();
            guiText.Clear();
            Phase("OnGUI");
            for (List<KeyValuePair<Object, float>> due; (due = s_destroys.FindAll(d => d.Value <= Time.time)).Count > 0;)
            {
                s_destroys.RemoveAll(d => d.Value <= Time.time);
                foreach (KeyValuePair<Object, float> d in due) DestroyNow(d.Key);
            }
            Sweep();
            Input.EndFrame();
        }

        // A restart: every object (scene and asset) destroyed, registrations cleared, time back to 0.
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray())
                if (go.transform.m_parent == null) DestroyNow(go);
            s_objects.Clear();
            s_behaviours.Clear();
            s_destroys.Clear();
            s_loads.Clear();
            s_scenes.Clear();
            s_resources.Clear();
            s_building = false;
            s_fixedTime = 0;
            Time.time = Time.realtimeSinceStartup = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Time.deltaTime = deltaTime;
            quit = false;
            guiText.Clear();
            Input.Clear();
            PlayerPrefs.Reload();
        }

        // Start once, then the message, for every running behaviour (a snapshot: scripts may add or destroy).
        static void Phase(string message)
        {
            foreach (MonoBehaviour b in s_behaviours.ToArray())
            {
                if (!b.m_running) continue;
                if (!b.m_started)
                {
                    b.m_started = true;
                    Call(b, "Start");
                    if (!b.m_running) continue;
                }
                if (message != null) Call(b, message);
            }
        }

        internal static AsyncOperation LoadAsync(string name, bool additive)
        {
            AsyncOperation op = new AsyncOperation { m_scene = name, m_additive = additive };
            s_loads.Add(op);
            return op;
        }

        // The scene's objects wake only once the whole scene stands.
        internal static void BuildScene(string name, bool additive)
        {
            Action build = s_scenes[name];
            if (!additive)
            {
                foreach (GameObject go in SceneObjects())
                    if (go.transform.m_parent == null && !go.m_keep) DestroyNow(go);
                Sweep();
            }
            s_building = true;
            try { build(); }
            finally { s_building = false; }
            foreach (MonoBehaviour b in s_behaviours.ToArray()) Refresh(b);
        }

        // Brings Awake/OnEnable/OnDisable in line with the object's state.
        internal static void Refresh(MonoBehaviour b)
        {
            GameObject go = b.gameObject;
            if (b.m_destroyed || s_building || go.isAsset) return;
            if (go.activeInHierarchy && !b.m_awoken)
            {
                b.m_awoken = true;
                Call(b, "Awake");
            }
            bool run = go.activeInHierarchy && b.m_enabled && !b.m_destroyed;
            if (run && !b.m_running)
            {
                b.m_running = true;
                Call(b, "OnEnable");
            }
            else if (!run && b.m_running)
            {
                b.m_running = false;
                Call(b, "OnDisable");
            }
            if (!go.activeInHierarchy) b.StopAllCoroutines();
        }

        internal static void RefreshTree(GameObject root)
        {
            if (s_building) return;
            foreach (GameObject go in root.Tree())
                foreach (Component c in go.m_components.ToArray())
                    if (c is MonoBehaviour) Refresh((MonoBehaviour)c);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            GameObject go = obj as GameObject;
            List<GameObject> tree = go != null ? go.Tree() : new List<GameObject>();
            List<Component> comps = new List<Component>();
            foreach (GameObject g in tree) comps.AddRange(g.m_components);
            if (obj is Component) comps.Add((Component)obj);
            foreach (Component c in comps)
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && b.m_running)
                {
                    b.m_running = false;
                    Call(b, "OnDisable");
                }
            }
            foreach (Component c in comps)
                if (c is MonoBehaviour && ((MonoBehaviour)c).m_awoken) Call((MonoBehaviour)c, "OnDestroy");
            foreach (Component c in comps)
            {
                c.m_destroyed = true;
                if (c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines();
            }
            foreach (GameObject g in tree) g.m_destroyed = true;
            obj.m_destroyed = true;
            if (obj is Component) ((Component)obj).gameObject.m_components.Remove((Component)obj);
            if ((object)go != null && go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
        }

        static void Sweep()
        {
            s_objects.RemoveAll(go => go.m_destroyed);
            s_behaviours.RemoveAll(b => b.m_destroyed);
        }

        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        static void Call(MonoBehaviour b, string message)
        {
            Dictionary<string, MethodInfo> cache;
            if (!s_messages.TryGetValue(b.GetType(), out cache)) s_messages[b.GetType()] = cache = new Dictionary<string, MethodInfo>();
            MethodInfo m;
            if (!cache.TryGetValue(message, out m)) cache[message] = m = FindMessage(b.GetType(), message, null, false);
            if (m == null) return;
            IEnumerator routine = Invoke(b, m, null) as IEnumerator;
            // Any message that returns IEnumerator starts a coroutine each time it is called,
            // Update included; Unity allows this only for some messages such as Start.
            if (routine != null) b.StartCoroutine(routine);
        }

        // A script method by name, private and inherited ones included: with one parameter taking value
        // when withArg, else without parameters.
        internal static MethodInfo FindMessage(Type type, string name, object value, bool withArg)
        {
            List<MethodInfo> found = new List<MethodInfo>();
            for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name) found.Add(m);
            if (withArg)
                foreach (MethodInfo m in found)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                        return m;
                }
            return found.Find(m => m.GetParameters().Length == 0);
        }

        // Exceptions from scripts are logged and the frame goes on, as in Unity.
        internal static object Invoke(Object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                LogException(e);
                return null;
            }
        }

        internal static void LogException(Exception e)
        {
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
    }
}
