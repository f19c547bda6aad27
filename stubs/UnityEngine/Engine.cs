// Stand-in for the game engine's player loop, time, input, logging, application and scene loading.
// EngineHost is the stand-in's own entry point: the host (the example or a test) registers scene
// builders, starts it, feeds input and steps frames. Written from the project's callers; not the
// engine's own code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameSeconds = 1f / 60f;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        static double fixedAccumulator;
        static bool building;

        internal static IEnumerable<GameObject> LiveObjects => objects.Where(o => !o.destroyed).ToList();

        /// <summary>The stand-in for the build's scene list.</summary>
        public static void RegisterScene(string name, Action build) => sceneBuilders[name] = build;
        internal static bool HasScene(string name) => name != null && sceneBuilders.ContainsKey(name);

        /// <summary>Starts play afresh: clears every object and all engine state, then calls the
        /// scripts' RuntimeInitializeOnLoadMethod methods once.</summary>
        public static void Start(params Assembly[] scriptAssemblies)
        {
            foreach (var go in objects.ToList()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear(); operations.Clear();
            fixedAccumulator = 0;
            Time.Reset(); Input.Reset(); SceneManager.Reset();
            RenderSettings.Reset(); Cursor.visible = true; Application.backgroundLoadingPriority = ThreadPriority.Normal;
            foreach (var assembly in scriptAssemblies)
                foreach (var type in assembly.GetTypes())
                    foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))) method.Invoke(null, null);
        }

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Step()
        {
            Time.Advance(FrameSeconds);
            Input.BeginFrame();
            foreach (var b in behaviours.ToList())
                if (!b.started && b.awoken && b.isActiveAndEnabled) { b.started = true; Send(b, "Start"); }
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                SendAll("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            SendAll("Update");
            foreach (var co in coroutines.ToList()) Resume(co);
            coroutines.RemoveAll(c => c.done);
            foreach (var op in operations.ToList()) op.Tick();
            SendAll("LateUpdate");
            foreach (var obj in destroyQueue.ToList()) DestroyNow(obj);
            destroyQueue.Clear();
            Input.EndFrame();
        }

        /// <summary>Runs frames for the given seconds.</summary>
        public static void Run(float seconds)
        {
            var frames = Mathf.Max(1, (int)Math.Round(seconds / FrameSeconds));
            for (var i = 0; i < frames; i++) Step();
        }

        public static void SetKey(KeyCode key, bool down) => Input.SetKey(key, down);
        public static void SetMouseButton(int button, bool down) => Input.SetButton(button, down);
        public static void SetMousePosition(Vector2 position) => Input.SetPosition(position);

        static void SendAll(string message)
        {
            foreach (var b in behaviours.ToList())
                if (b.started && b.isActiveAndEnabled) Send(b, message);
        }

        internal static void Send(Component target, string message, params object[] args)
        {
            var method = FindMessage(target.GetType(), message, args.Length);
            if (method == null) return;
            try { method.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        internal static MethodInfo FindMessage(Type type, string message, int argCount)
        {
            if (messages.TryGetValue((type, message), out var found)) return found;
            for (var t = type; t != null && t != typeof(Component) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == argCount);
            return messages[(type, message)] = found;
        }

        internal static void Register(GameObject go) => objects.Add(go);

        internal static void ComponentAdded(Component c)
        {
            if (c is Behaviour b) behaviours.Add(b);
            if (!building && c.gameObject.activeInHierarchy) Activate(c);
        }

        static void Activate(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
            if (c is Behaviour b && !b.destroyed && b.enabled && !b.enableCalled && b.gameObject.activeInHierarchy)
            {
                b.enableCalled = true;
                Send(b, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (building) return;
            foreach (var c in go.components.ToList())
            {
                if (nowActive) Activate(c);
                else Disable(c);
            }
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive);
        }

        static void Disable(Component c)
        {
            if (c is Behaviour b && b.enableCalled) { b.enableCalled = false; Send(b, "OnDisable"); }
            if (c is MonoBehaviour m) StopCoroutines(m);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (building || !b.awoken || b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (b.enabled && !b.enableCalled) { b.enableCalled = true; Send(b, "OnEnable"); }
            else if (!b.enabled && b.enableCalled) { b.enableCalled = false; Send(b, "OnDisable"); }
        }

        internal static void QueueDestroy(Object obj) { if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj); }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyComponent(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                objects.Remove(go);
                go.destroyed = true;
            }
            else if (obj is Component c && !(c is Transform)) DestroyComponent(c);
            else if (!(obj is Component)) obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            Disable(c);
            if (c.awoken) Send(c, "OnDestroy");
            if (c is Behaviour b) behaviours.Remove(b);
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!", owner);
                return null;
            }
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines) if (co.owner == (object)owner) co.Stop();
        }

        static void Resume(Coroutine co)
        {
            if (co.done) return;
            if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.Stop(); return; }
            if (co.steppedFrame == Time.frameCount || Time.time < co.resumeAt) return;
            if (co.waitingFor != null && !co.waitingFor.done) return;
            Advance(co);
        }

        /// <summary>Runs a coroutine until it next waits: a frame (null), a time, another coroutine,
        /// or its end. A nested enumerator runs in place.</summary>
        static void Advance(Coroutine co)
        {
            co.steppedFrame = Time.frameCount;
            co.waitingFor = null;
            co.resumeAt = 0f;
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; return; }
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { co.Stop(); Debug.LogException(e); return; }
                if (co.done) return;
                if (!moved) { co.stack.Pop(); continue; }
                switch (top.Current)
                {
                    case WaitForSeconds wait: co.resumeAt = Time.time + wait.seconds; return;
                    case Coroutine other when !other.done: co.waitingFor = other; return;
                    case Coroutine _: continue;
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    default: return;
                }
            }
        }

        internal static void LoadSceneNow(string name, LoadSceneMode mode)
        {
            if (!sceneBuilders.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' is not in the build's scene list."); return; }
            if (mode == LoadSceneMode.Single)
                foreach (var go in objects.ToList())
                    if (go.transform.parent == null && go.sceneHandle != SceneManager.DontDestroyOnLoadHandle) DestroyNow(go);
            var scene = SceneManager.Open(name);
            building = true;
            try { build(); }
            finally { building = false; }
            foreach (var go in objects.ToList())
                if (go.activeInHierarchy)
                    foreach (var c in go.components.ToList()) Activate(c);
            SceneManager.RaiseLoaded(scene, mode);
        }
    }

    public static class Time
    {
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta * timeScale;
        public static float unscaledDeltaTime => frameDelta;
        public static float time { get; private set; }
        /// <summary>
        /// Advances by the frame length, not by wall-clock time as in the engine.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        static float frameDelta;
        internal static bool inFixedStep;

        internal static void Advance(float seconds)
        {
            frameCount++;
            frameDelta = seconds;
            time += seconds * timeScale;
            realtimeSinceStartup += seconds;
        }

        internal static void Reset() { time = 0f; realtimeSinceStartup = 0f; frameCount = 0; frameDelta = 0f; timeScale = 1f; inFixedStep = false; }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Minus, Equals,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        static readonly bool[] buttons = new bool[3], buttonsPressed = new bool[3];
        static Vector3 position;
        static Vector2 pendingDelta, frameDelta;

        /// <summary>
        /// Always true here; the engine reports whether a mouse is attached.
        /// </summary>
        public static bool mousePresent => true;
        public static Vector3 mousePosition => position;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
        public static bool GetMouseButton(int button) => buttons[button];
        public static bool GetMouseButtonDown(int button) => buttonsPressed[button];

        /// <summary>Keyboard axes are -1, 0 or 1; mouse axes are the pointer's movement this frame, a
        /// tenth per pixel.</summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                // The engine smooths keyboard axes by default, easing toward the target; here they
                // jump straight to it.
                case "Horizontal": return Axis(KeyCode.D, KeyCode.RightArrow) - Axis(KeyCode.A, KeyCode.LeftArrow);
                case "Vertical": return Axis(KeyCode.W, KeyCode.UpArrow) - Axis(KeyCode.S, KeyCode.DownArrow);
                case "Mouse X": return frameDelta.x * 0.1f;
                case "Mouse Y": return frameDelta.y * 0.1f;
                default: throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        static float Axis(KeyCode a, KeyCode b) => held.Contains(a) || held.Contains(b) ? 1f : 0f;

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down && held.Add(key)) pressed.Add(key);
            if (!down) held.Remove(key);
        }

        internal static void SetButton(int button, bool down)
        {
            if (down && !buttons[button]) buttonsPressed[button] = true;
            buttons[button] = down;
        }

        internal static void SetPosition(Vector2 p)
        {
            pendingDelta += (Vector2)p - (Vector2)position;
            position = new Vector3(p.x, p.y, 0f);
        }

        internal static void BeginFrame() { frameDelta = pendingDelta; pendingDelta = Vector2.zero; }
        internal static void EndFrame() { pressed.Clear(); Array.Clear(buttonsPressed, 0, buttonsPressed.Length); }

        internal static void Reset()
        {
            held.Clear(); pressed.Clear(); Array.Clear(buttons, 0, 3); Array.Clear(buttonsPressed, 0, 3);
            position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            pendingDelta = frameDelta = Vector2.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size, while the engine reports the current window or screen resolution.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public static class Application
    {
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static bool CanStreamedLevelBeLoaded(string levelName) => EngineHost.HasScene(levelName);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("log: " + message);
        /// <summary>
        /// The context object is dropped; the engine uses it to highlight the object in the editor.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Console.WriteLine("warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.WriteLine("error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => LogError(exception);
    }

    public class AsyncOperation : YieldInstruction
    {
        readonly string sceneName;
        public float progress { get; private set; }
        public bool isDone { get; private set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        internal AsyncOperation(string sceneName) { this.sceneName = sceneName; EngineHost.operations.Add(this); }

        /// <summary>Loading rises to 0.9 over a few frames; the scene swaps once activation is allowed.</summary>
        internal void Tick()
        {
            if (progress < 0.9f) { progress = Mathf.Min(0.9f, progress + 0.3f); return; }
            if (!allowSceneActivation) return;
            EngineHost.operations.Remove(this);
            EngineHost.LoadSceneNow(sceneName, LoadSceneMode.Single);
            progress = 1f;
            isDone = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }
        public string name => SceneManager.NameOf(handle);
        public bool IsValid() => SceneManager.IsLoaded(handle);
        public GameObject[] GetRootGameObjects()
        {
            var h = handle;
            return EngineHost.LiveObjects.Where(go => go.transform.parent == null && go.sceneHandle == h).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal const int DontDestroyOnLoadHandle = -1;
        static readonly Dictionary<int, string> loaded = new Dictionary<int, string>();
        static int activeHandle, lastHandle;

        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static int HandleForNewObjects => activeHandle;
        internal static string NameOf(int handle) => handle == DontDestroyOnLoadHandle ? "DontDestroyOnLoad" : loaded.TryGetValue(handle, out var n) ? n : null;
        internal static bool IsLoaded(int handle) => handle == DontDestroyOnLoadHandle || loaded.ContainsKey(handle);

        public static Scene GetActiveScene() => new Scene(activeHandle);
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        /// <summary>
        /// This loads at once, before returning, whereas the engine's LoadScene finishes the load
        /// in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => EngineHost.LoadSceneNow(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) =>
            EngineHost.HasScene(sceneName) ? new AsyncOperation(sceneName) : null;

        internal static Scene Open(string name)
        {
            // The previous scene stops being valid even for an additive load; the engine keeps
            // additively loaded scenes and leaves the active scene unchanged.
            if (activeHandle != 0) loaded.Remove(activeHandle);
            activeHandle = ++lastHandle;
            loaded[activeHandle] = name;
            return new Scene(activeHandle);
        }

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);

        internal static void Reset()
        {
            loaded.Clear();
            sceneLoaded = null;
            activeHandle = ++lastHandle;
            loaded[activeHandle] = "Untitled";
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() { foreach (var call in listeners.ToList()) call(); }
    }
}
