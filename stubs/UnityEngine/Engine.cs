// Stand-in for the Unity engine's player loop (no Unity counterpart as an API): the frame driver
// that the host and the tests call, the registry of live objects, and the life-cycle calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FRAME_TIME = 1f / 60f;

        /// Once a frame after Update, invokes, coroutines and animators, before pending destroys.
        public static event Action onFrame;
        /// Raised by Reset so stand-ins clear their statics.
        public static event Action onReset;

        internal sealed class InvokeCall { public MonoBehaviour owner; public string method; public float time; }
        private struct PointerEvent { public bool down; public float x, y; public GameObject ui; }

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Component> s_components = new List<Component>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<InvokeCall> s_invokes = new List<InvokeCall>();
        internal static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
        internal static readonly List<AsyncOperation> s_operations = new List<AsyncOperation>();
        internal static readonly List<SceneData> s_scenes = new List<SceneData>();
        internal static SceneData s_activeScene;
        internal static SceneData s_dontDestroyScene;

        private static readonly List<string> s_log = new List<string>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        private static bool s_started;

        // input of the current frame, and what waits for the next ones
        internal static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        private static readonly List<KeyCode> s_keysQueued = new List<KeyCode>();
        private static readonly Queue<PointerEvent> s_pointerQueue = new Queue<PointerEvent>();
        internal static bool s_mouseDown, s_mouseUp, s_overUI;
        internal static float s_mouseX, s_mouseY;
        private static bool s_uiReleased;

        static Engine() { Clear(); }

        public static void Reset()
        {
            foreach (GameObject l_go in s_objects)
            {
                l_go.m_destroyed = true;
                foreach (Component l_c in l_go.m_components) l_c.m_destroyed = true;
            }
            Clear();
            onReset?.Invoke();
        }

        private static void Clear()
        {
            s_objects.Clear(); s_components.Clear(); s_coroutines.Clear(); s_invokes.Clear();
            s_destroys.Clear(); s_operations.Clear(); s_log.Clear(); s_methods.Clear();
            s_keys.Clear(); s_keysQueued.Clear(); s_pointerQueue.Clear();
            s_mouseDown = s_mouseUp = s_overUI = s_uiReleased = false;
            s_mouseX = s_mouseY = 0f;
            s_started = false;
            s_scenes.Clear();
            s_activeScene = new SceneData("Main") { loaded = true };
            s_scenes.Add(s_activeScene);
            s_dontDestroyScene = new SceneData("DontDestroyOnLoad") { loaded = true };
            Time.deltaTime = Time.time = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            Resources.Clear();
            EventSystem.current = null;
        }

        /// Runs the [RuntimeInitializeOnLoadMethod] methods of the loaded assemblies, once per Reset.
        public static void Start()
        {
            if (s_started) return;
            s_started = true;
            // Every such parameterless method runs here at once, whatever load type its attribute
            // names, unlike Unity, which runs each one at the point its RuntimeInitializeLoadType
            // picks.
            foreach (Type l_type in GameTypes())
                foreach (MethodInfo l_m in l_type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (l_m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false) && l_m.GetParameters().Length == 0)
                        Run(() => l_m.Invoke(null, null));
        }

        public static void Frames(int p_count)
        {
            for (int l_i = 0; l_i < p_count; l_i++) Step();
        }

        /// One frame of FRAME_TIME: input, finished operations, Start, Update, invokes, coroutines,
        /// animators, onFrame (tweens), destroys due.
        public static void Step()
        {
            Time.frameCount++;
            // Every frame lasts FRAME_TIME times timeScale, unlike Unity, where deltaTime follows
            // the real time a frame took.
            Time.deltaTime = FRAME_TIME * Time.timeScale;
            Time.time += Time.deltaTime;
            ApplyInput();

            foreach (AsyncOperation l_op in s_operations.ToArray())
                if (l_op.m_frame < Time.frameCount) { s_operations.Remove(l_op); Run(l_op.Finish); }

            Component[] l_components = s_components.ToArray();
            foreach (Component l_c in l_components)
                if (l_c is MonoBehaviour l_mb && Runs(l_mb) && !l_mb.m_started) { l_mb.m_started = true; Call(l_mb, "Start"); }
            // Step calls only Start and Update by name, unlike Unity, which also calls LateUpdate
            // after Update every frame.
            foreach (Component l_c in l_components)
                if (l_c is MonoBehaviour l_mb && l_mb.m_started && Runs(l_mb)) Call(l_mb, "Update");

            foreach (InvokeCall l_invoke in s_invokes.ToArray())
            {
                if (Time.time < l_invoke.time - 1e-5f || !s_invokes.Remove(l_invoke)) continue;
                if (!l_invoke.owner.m_destroyed) Call(l_invoke.owner, l_invoke.method);
            }

            foreach (Coroutine l_co in s_coroutines.ToArray())
            {
                if (l_co.m_done) continue;
                if (!Alive(l_co.m_owner)) l_co.m_done = true;
                else if (l_co.Ready()) l_co.Resume();
            }
            s_coroutines.RemoveAll(p_co => p_co.m_done);

            foreach (Component l_c in s_components.ToArray())
                if (l_c is Animator l_animator && Runs(l_animator)) l_animator.Advance(Time.deltaTime);

            if (onFrame != null)
                foreach (Delegate l_handler in onFrame.GetInvocationList()) Run((Action)l_handler);

            for (int l_i = 0; l_i < s_destroys.Count; l_i++)
            {
                KeyValuePair<Object, float> l_entry = s_destroys[l_i];
                if (Time.time < l_entry.Value - 1e-5f) continue;
                s_destroys.RemoveAt(l_i--);
                DestroyNow(l_entry.Key);
            }
            s_objects.RemoveAll(p_go => p_go.m_destroyed);
            s_components.RemoveAll(p_c => p_c.m_destroyed);
        }

        private static bool Runs(Behaviour p_b)
        {
            return !p_b.m_destroyed && p_b.m_awoken && p_b.m_enabled && p_b.m_gameObject.m_live && p_b.m_gameObject.activeInHierarchy;
        }

        private static bool Alive(MonoBehaviour p_mb)
        {
            return !p_mb.m_destroyed && p_mb.m_gameObject.m_live && p_mb.m_gameObject.activeInHierarchy;
        }

        // ---- log

        public static void Log(string p_line) { s_log.Add(p_line); }

        public static List<string> TakeLog()
        {
            List<string> l_lines = new List<string>(s_log);
            s_log.Clear();
            return l_lines;
        }

        internal static void LogException(Exception p_e)
        {
            if (p_e is TargetInvocationException && p_e.InnerException != null) p_e = p_e.InnerException;
            Log("Exception: " + p_e);
        }

        /// Runs game code the way the engine does: an exception is logged and the frame goes on.
        internal static void Run(Action p_action)
        {
            try { p_action(); }
            catch (Exception l_e) { LogException(l_e); }
        }

        // ---- input (applied at the start of the next Step)

        public static void KeyDown(KeyCode p_key) { s_keysQueued.Add(p_key); }

        /// A press on the play field (not on UI); one pointer event is applied a frame.
        public static void PointerDown(Vector2 p_screen) { s_pointerQueue.Enqueue(new PointerEvent { down = true, x = p_screen.x, y = p_screen.y }); }

        public static void PointerUp(Vector2 p_screen) { s_pointerQueue.Enqueue(new PointerEvent { down = false, x = p_screen.x, y = p_screen.y }); }

        /// Press on the next Step, release on the one after, on the active UI object (a GameObject with
        /// a RectTransform, not under a CanvasGroup that lets rays through, not covered by a shown one)
        /// of that name, the newest when several have it; false if none.
        public static bool Click(string p_name)
        {
            GameObject l_target = null;
            for (int l_i = s_objects.Count - 1; l_i >= 0 && l_target == null; l_i--)
            {
                GameObject l_go = s_objects[l_i];
                if (!l_go.m_destroyed && l_go.name == p_name && l_go.transform is RectTransform && l_go.activeInHierarchy && EventSystem.Raycastable(l_go) && !EventSystem.Covered(l_go))
                    l_target = l_go;
            }
            if (l_target == null) return false;
            s_pointerQueue.Enqueue(new PointerEvent { down = true, x = Screen.width / 2f, y = Screen.height / 2f, ui = l_target });
            s_pointerQueue.Enqueue(new PointerEvent { down = false, x = Screen.width / 2f, y = Screen.height / 2f, ui = l_target });
            return true;
        }

        private static void ApplyInput()
        {
            s_keys.Clear();
            s_keys.UnionWith(s_keysQueued);
            s_keysQueued.Clear();
            s_mouseDown = s_mouseUp = false;
            if (s_uiReleased) { s_overUI = false; s_uiReleased = false; }
            if (s_pointerQueue.Count == 0) return;
            PointerEvent l_e = s_pointerQueue.Dequeue();
            s_mouseX = l_e.x;
            s_mouseY = l_e.y;
            s_mouseDown = l_e.down;
            s_mouseUp = !l_e.down;
            if (l_e.ui == null) return;
            if (l_e.down) { s_overUI = true; EventSystem.Press(l_e.ui); }
            else { s_uiReleased = true; EventSystem.Release(l_e.ui); }
        }

        // ---- life cycle

        /// Registers a new tree as live (in a scene) and wakes what is active in it.
        internal static void MakeLive(GameObject p_root)
        {
            Register(p_root);
            Activate(p_root);
        }

        private static void Register(GameObject p_go)
        {
            p_go.m_live = true;
            s_objects.Add(p_go);
            s_components.AddRange(p_go.m_components);
            foreach (Transform l_child in p_go.transform.m_children) Register(l_child.gameObject);
        }

        /// p_go became active in the hierarchy: Awake and OnEnable down the active part of its tree.
        internal static void Activate(GameObject p_go)
        {
            if (p_go.m_destroyed || !p_go.activeInHierarchy) return;
            foreach (Component l_c in p_go.m_components.ToArray())
                if (l_c.m_gameObject == p_go) Enable(l_c);
            foreach (Transform l_child in p_go.transform.m_children.ToArray())
                if (l_child.m_parent == p_go.transform) Activate(l_child.gameObject);
        }

        internal static void Deactivate(GameObject p_go)
        {
            foreach (Component l_c in p_go.m_components.ToArray())
            {
                Disable(l_c);
                if (l_c is MonoBehaviour l_mb) l_mb.StopAllCoroutines();
            }
            foreach (Transform l_child in p_go.transform.m_children.ToArray())
                if (l_child.gameObject.m_activeSelf) Deactivate(l_child.gameObject);
        }

        internal static void Enable(Component p_c)
        {
            GameObject l_go = p_c.m_gameObject;
            if (p_c.m_destroyed || !l_go.m_live || !l_go.activeInHierarchy) return;
            if (!p_c.m_awoken) { p_c.m_awoken = true; Call(p_c, "Awake"); }
            if (p_c is Behaviour l_b && l_b.m_enabled && !p_c.m_enabledCalled && !p_c.m_destroyed && l_go.activeInHierarchy)
            {
                p_c.m_enabledCalled = true;
                Call(p_c, "OnEnable");
            }
        }

        internal static void Disable(Component p_c)
        {
            if (!p_c.m_enabledCalled) return;
            p_c.m_enabledCalled = false;
            Call(p_c, "OnDisable");
        }

        private static void DestroyNow(Object p_object)
        {
            if (p_object.m_destroyed) return;
            if (p_object is GameObject l_go)
            {
                if (l_go.m_live && l_go.activeInHierarchy) Deactivate(l_go);
                DestroyTree(l_go);
                l_go.transform.m_parent?.m_children.Remove(l_go.transform);
            }
            else if (p_object is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + p_object.name + "'.");
            }
            else if (p_object is Component l_c)
            {
                Disable(l_c);
                if (l_c.m_awoken) Call(l_c, "OnDestroy");
                l_c.m_destroyed = true;
                l_c.m_gameObject.m_components.Remove(l_c);
                if (l_c is MonoBehaviour l_mb) l_mb.StopAllCoroutines();
            }
            else p_object.m_destroyed = true;
        }

        private static void DestroyTree(GameObject p_go)
        {
            foreach (Transform l_child in p_go.transform.m_children.ToArray()) DestroyTree(l_child.gameObject);
            foreach (Component l_c in p_go.m_components.ToArray())
            {
                if (l_c.m_destroyed) continue;
                if (l_c.m_awoken && p_go.m_live) Call(l_c, "OnDestroy");
                if (l_c is MonoBehaviour l_mb) l_mb.StopAllCoroutines();
                l_c.m_destroyed = true;
            }
            p_go.m_destroyed = true;
        }

        /// Calls a parameterless method of any visibility by name; a returned IEnumerator runs as a coroutine.
        internal static bool Call(Component p_c, string p_method)
        {
            MethodInfo l_m = FindMethod(p_c.GetType(), p_method);
            if (l_m == null) return false;
            Run(() =>
            {
                if (l_m.Invoke(p_c, null) is IEnumerator l_routine && p_c is MonoBehaviour l_mb) l_mb.StartCoroutine(l_routine);
            });
            return true;
        }

        internal static MethodInfo FindMethod(Type p_type, string p_name)
        {
            (Type, string) l_key = (p_type, p_name);
            if (s_methods.TryGetValue(l_key, out MethodInfo l_found)) return l_found;
            for (Type l_t = p_type; l_t != null && l_found == null; l_t = l_t.BaseType)
                l_found = l_t.GetMethod(p_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            s_methods[l_key] = l_found;
            return l_found;
        }

        // ---- types of the game and the stand-ins

        /// A component class by name: a src class (global namespace) or a stand-in (UnityEngine.*).
        internal static Type FindComponentType(string p_name)
        {
            if (s_types.TryGetValue(p_name, out Type l_type)) return l_type;
            foreach (Type l_t in GameTypes())
                if (typeof(Component).IsAssignableFrom(l_t) && !l_t.IsAbstract && (l_t.FullName == p_name || l_t.Name == p_name)
                    && (l_type == null || l_t.FullName == p_name)) l_type = l_t;
            if (l_type != null) s_types[p_name] = l_type;
            return l_type;
        }

        private static bool IsSystem(string p_name)
        {
            return p_name.StartsWith("System") || p_name.StartsWith("Microsoft") || p_name == "mscorlib" || p_name == "netstandard"
                || p_name.StartsWith("xunit") || p_name.StartsWith("testhost");
        }

        /// Types of the non-system assemblies, loading those beside the program first (the game's
        /// assembly may not be loaded yet when the host or a test starts).
        private static IEnumerable<Type> GameTypes()
        {
            foreach (string l_file in System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    AssemblyName l_name = AssemblyName.GetAssemblyName(l_file);
                    if (!IsSystem(l_name.Name)) Assembly.Load(l_name);
                }
                catch (Exception) { }
            }
            List<Assembly> l_result = new List<Assembly>();
            foreach (Assembly l_a in AppDomain.CurrentDomain.GetAssemblies())
                if (!l_a.IsDynamic && !IsSystem(l_a.GetName().Name)) l_result.Add(l_a);
            foreach (Assembly l_a in l_result)
            {
                Type[] l_types;
                try { l_types = l_a.GetTypes(); }
                catch (ReflectionTypeLoadException l_e) { l_types = Array.FindAll(l_e.Types, p_t => p_t != null); }
                foreach (Type l_t in l_types) yield return l_t;
            }
        }
    }
}
