// Stand-in for the Unity engine's player loop: the scene table, the frame loop, lifecycle calls, invokes,
// coroutines, destroys and scene loads. EngineLoop is stand-in-only API, used by the start and the tests.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Runs fixed frames of FrameStep unscaled seconds, in this order: Start, then FixedUpdate with
    /// the physics step, Update, invokes and coroutines, tweens, LateUpdate and OnGUI. Delayed
    /// destroys and any queued level load follow at the end of the frame. Lifecycle calls are sent
    /// by name through Messages. Objects built inside Suspended wake only when WakeHierarchy runs
    /// after the build.
    /// </summary>
    public static class EngineLoop
    {
        /// <summary>The scene table: LoadLevel(name) builds the scene through Scenes[name].</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public const float FrameStep = 1f / 30f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(Object obj, float at)> pendingDestroys = new List<(Object, float)>();
        static string pendingLevel;
        static int suspendAwake;

        // Hooks for the other stand-ins in this assembly.
        internal static Action PhysicsStep, TweenStep, BeginGUI, EndFrame;

        static EngineLoop()
        {
            PhysicsStep = Physics2D.Step;
            TweenStep = LeanTween.Step;
            BeginGUI = GUI.Begin;
            EndFrame = () => { Input.EndFrame(); GUI.EndFrame(); };
            WWW.Register(Facebook.Graph.Address, (url, method, body, headers) => Facebook.Graph.Answer(url, method, body == null ? null : System.Text.Encoding.UTF8.GetString(body)));
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.Advance(FrameStep);
            foreach (var b in Live<MonoBehaviour>()) if (!b.started && b.isActiveAndEnabled) { b.started = true; Call(b, "Start"); }
            if (Time.timeScale > 0)
            {
                // FixedUpdate and the physics step run exactly once per frame while timeScale is
                // above 0. Unity runs them zero or more times per frame on its own fixed timestep.
                foreach (var b in Live<MonoBehaviour>()) if (b.started && b.isActiveAndEnabled) Call(b, "FixedUpdate");
                PhysicsStep?.Invoke();
            }
            foreach (var b in Live<MonoBehaviour>()) if (b.started && b.isActiveAndEnabled) Call(b, "Update");
            foreach (var b in Live<MonoBehaviour>()) RunTimers(b);
            TweenStep?.Invoke();
            foreach (var b in Live<MonoBehaviour>()) if (b.started && b.isActiveAndEnabled) Call(b, "LateUpdate");
            BeginGUI?.Invoke();
            foreach (var b in Live<MonoBehaviour>()) if (b.started && b.isActiveAndEnabled) Call(b, "OnGUI");
            EndOfFrame();
            EndFrame?.Invoke();
        }

        /// <summary>Destroys every object, scene-kept ones too, clears time and starts the random numbers anew: a fresh engine for a new start.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.ToList()) if (g.transform.parent == null) DestroyNow(g);
            objects.Clear(); pendingDestroys.Clear(); pendingLevel = null;
            Time.Reset(); Random.Reset(); Input.Reset(); Physics2D.Reset(); LeanTween.reset(); GUI.Begin(); GUI.EndFrame();
            AndroidJavaClass.Calls.Clear(); AndroidJavaClass.Reply = null; Application.quitRequested = false;
        }

        internal static IEnumerable<GameObject> AllObjects() { return objects.Where(g => !g.destroyed).ToList(); }

        static List<T> Live<T>() where T : Component
        {
            var list = new List<T>();
            foreach (GameObject g in objects.ToList())
                if (!g.destroyed && g.activeInHierarchy) list.AddRange(g.components.OfType<T>());
            return list;
        }

        internal static void Call(Behaviour b, string name)
        {
            if (b.destroyed) return;
            Messages.Call(b, name, null, false);
        }

        static void RunTimers(MonoBehaviour b)
        {
            foreach (var t in b.timers.ToList())
            {
                if (b.destroyed || !b.timers.Contains(t) || Time.time < t.due) continue;
                if (t.repeat < 0) b.timers.Remove(t); else t.due += Math.Max(t.repeat, Time.deltaTime > 0 ? Time.deltaTime : FrameStep);
                if (Messages.Find(b.GetType(), t.method, 0) == null) Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + t.method + " couldn't be called.");
                else Call(b, t.method);
            }
            foreach (var c in b.coroutines.ToList())
                if (!c.done && !b.destroyed && c.Ready()) c.Advance();
            b.coroutines.RemoveAll(c => c.done);
        }

        internal static void Register(GameObject g) { objects.Add(g); }

        internal static void Added(Component c)
        {
            if (suspendAwake > 0 || !(c is Behaviour b) || !c.gameObject.activeInHierarchy) return;
            Wake(b);
        }

        static void Wake(Behaviour b)
        {
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabled && !b.onEnableCalled && !b.destroyed && b.gameObject.activeInHierarchy) { b.onEnableCalled = true; Call(b, "OnEnable"); }
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (value && !b.onEnableCalled) { b.onEnableCalled = true; Call(b, "OnEnable"); }
            else if (!value && b.onEnableCalled) { b.onEnableCalled = false; Call(b, "OnDisable"); }
        }

        internal static void ActiveChanged(GameObject g, bool nowActive)
        {
            if (g.isAsset || suspendAwake > 0) return;
            foreach (Transform t in g.GetComponentsInChildren<Transform>(true))
            {
                if (t.gameObject != g && !t.gameObject.activeSelf) continue;
                foreach (var b in t.gameObject.components.OfType<Behaviour>().ToList())
                {
                    if (nowActive) Wake(b);
                    else
                    {
                        if (b.onEnableCalled) { b.onEnableCalled = false; Call(b, "OnDisable"); }
                        if (b is MonoBehaviour mb) mb.StopAllCoroutines();
                    }
                }
            }
        }

        /// <summary>Builds objects without waking them, then wakes the whole hierarchy as one.</summary>
        internal static void Suspended(Action build) { suspendAwake++; try { build(); } finally { suspendAwake--; } }
        internal static void WakeHierarchy(GameObject root)
        {
            if (suspendAwake > 0 || !root.activeInHierarchy) return;
            foreach (Transform t in root.GetComponentsInChildren<Transform>())
                foreach (var b in t.gameObject.components.OfType<Behaviour>().ToList()) Wake(b);
        }

        internal static void QueueDestroy(Object obj, float delay) { pendingDestroys.Add((obj, Time.time + delay)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject g)
            {
                foreach (Transform child in g.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in g.components.ToList()) if (!(c is Transform)) DestroyNow(c);
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
                g.destroyed = true; g.transform.destroyed = true;
                objects.Remove(g);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is Behaviour b)
                {
                    if (b.onEnableCalled) { b.onEnableCalled = false; Call(b, "OnDisable"); }
                    if (b.awoken) Call(b, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void EndOfFrame()
        {
            foreach (var d in pendingDestroys.Where(d => d.at <= Time.time).ToList())
            {
                pendingDestroys.Remove(d);
                DestroyNow(d.obj);
            }
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                foreach (GameObject g in objects.ToList()) if (!g.destroyed && g.transform.parent == null && !g.keepOnLoad) DestroyNow(g);
                Application.loadedLevelName = level;
                // As in Unity, every object of the scene exists before the first Awake runs.
                Suspended(Scenes[level]);
                foreach (GameObject g in objects.ToList()) if (!g.destroyed && g.transform.parent == null) WakeHierarchy(g);
            }
        }

        internal static void LoadLevel(string name)
        {
            if (!Scenes.ContainsKey(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded because it is not in the scene table."); return; }
            pendingLevel = name;
        }
    }

    public static class Time
    {
        static float _timeScale = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get { return _timeScale; } set { _timeScale = Math.Max(0f, value); } }
        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            deltaTime = step * _timeScale;
            time += deltaTime;
            // realtimeSinceStartup grows by the fixed step each frame, not by the wall clock as in
            // Unity.
            realtimeSinceStartup += step;
            frameCount++;
        }
        internal static void Reset() { time = 0; deltaTime = 0; realtimeSinceStartup = 0; frameCount = 0; _timeScale = 1f; }
    }
}
