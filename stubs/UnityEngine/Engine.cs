// Stand-in for the Unity engine (not the real engine): the player loop, lifecycle messages,
// coroutines, deferred destroys, cloning, and the hooks a host uses to drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done, stopped;
        internal object wait;
        internal int frame;
        internal float until;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>The host's handle on the engine: build a scene, load it, run frames, feed input.</summary>
    public static class Engine
    {
        /// <summary>Game time added by each frame; no real time passes.</summary>
        public const float Step = 1f / 60f;

        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<AudioSource> Playing = new List<AudioSource>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Object> _toDestroy = new List<Object>();
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static readonly HashSet<KeyCode> _pressed = new HashSet<KeyCode>();
        private static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();

        public static GameObject[] SceneRoots { get { return Roots.ToArray(); } }
        public static bool IsLoaded { get; private set; }
        public static bool QuitRequested { get; internal set; }
        public static int FrameCount { get; private set; }

        /// <summary>Drops the whole scene and every pending frame state, so that a new scene can be built.</summary>
        public static void Reset()
        {
            foreach (var go in Roots.ToArray()) DestroyNow(go);
            Roots.Clear();
            Playing.Clear();
            _coroutines.Clear();
            _toDestroy.Clear();
            _scenes.Clear();
            _pressed.Clear();
            Input.down.Clear();
            IsLoaded = QuitRequested = false;
            FrameCount = 0;
            Time.time = 0;
            AudioListener.volume = 1;
        }

        /// <summary>Takes a built object out of the scene: a prefab has no lifecycle and is not found.</summary>
        public static void MakePrefab(GameObject go) { go.transform.Detach(); }

        /// <summary>Ends the scene's loading: every active object gets Awake and OnEnable.</summary>
        public static void Load()
        {
            IsLoaded = true;
            foreach (var go in Roots.ToArray()) Refresh(go);
        }

        public static void RegisterScene(string name, Action build) { _scenes[name] = build; }

        internal static AsyncOperation LoadScene(string name)
        {
            _scenes[name]();
            return new AsyncOperation { isDone = true };
        }

        /// <summary>The key reads as pressed during the next frame.</summary>
        public static void Press(KeyCode key) { _pressed.Add(key); }

        /// <summary>Sends a message to every active object, as the player does with OnApplicationFocus.</summary>
        public static void Broadcast(string methodName, object value)
        {
            foreach (var go in ActiveObjects()) go.SendMessage(methodName, value);
        }

        /// <summary>Runs frames until the game time has advanced by the given seconds or the app quits.</summary>
        public static void Run(float seconds)
        {
            float end = Time.time + seconds - Step / 2;
            while (Time.time < end && !QuitRequested) Frame();
        }

        public static void Frame()
        {
            Input.down.UnionWith(_pressed);
            _pressed.Clear();
            foreach (var c in ActiveScripts())
            {
                if (c._awake && !c._started && c.gameObject.activeInHierarchy)
                {
                    c._started = true;
                    Call(c, "Start", null);
                }
            }
            // Only Start and Update are sent each frame here, unlike Unity, which also sends
            // FixedUpdate and LateUpdate.
            foreach (var c in ActiveScripts())
                if (c._started && c.gameObject.activeInHierarchy) Call(c, "Update", null);
            foreach (var co in _coroutines.ToArray())
                if (!co.done && !co.stopped && Ready(co)) Resume(co);
            _coroutines.RemoveAll(co => co.done || co.stopped);
            foreach (var source in Playing.ToArray()) source.Advance(Step);
            foreach (var obj in _toDestroy.ToArray()) DestroyNow(obj);
            _toDestroy.Clear();
            Input.down.Clear();
            Time.time += Step;
            FrameCount++;
        }

        internal static List<GameObject> ActiveObjects()
        {
            var list = new List<GameObject>();
            foreach (var root in Roots.ToArray()) Collect(root, list);
            return list;
        }

        static void Collect(GameObject go, List<GameObject> list)
        {
            if (!go.activeInHierarchy) return;
            list.Add(go);
            foreach (var child in go.transform.children.ToArray()) Collect(child.gameObject, list);
        }

        static List<MonoBehaviour> ActiveScripts()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in ActiveObjects())
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
            return list;
        }

        /// <summary>Sends Awake and OnEnable to what became active in the scene, OnDisable to what went inactive.</summary>
        internal static void Refresh(GameObject go)
        {
            if (!IsLoaded || go._destroyed) return;
            foreach (var c in go.components.ToArray())
            {
                var script = c as MonoBehaviour;
                if (script == null) continue;
                if (go.activeInHierarchy)
                {
                    if (!c._awake) { c._awake = true; Call(c, "Awake", null); }
                    if (go.activeInHierarchy && !c._onEnabled) { c._onEnabled = true; Call(c, "OnEnable", null); }
                }
                else if (c._onEnabled)
                {
                    c._onEnabled = false;
                    StopCoroutines(script);
                    Call(c, "OnDisable", null);
                }
            }
            foreach (var child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        /// <summary>Calls a method of any visibility by name; returns null when the component has none.</summary>
        internal static object Call(Component c, string methodName, object value)
        {
            var type = c.GetType();
            string key = type.FullName + "." + methodName;
            MethodInfo method;
            if (!_methods.TryGetValue(key, out method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == methodName && m.GetParameters().Length <= 1) { method = m; break; }
                _methods[key] = method;
            }
            if (method == null) return null;
            var parameters = method.GetParameters();
            object[] args = parameters.Length == 0 ? null
                : new[] { value == null ? null : Convert.ChangeType(value, parameters[0].ParameterType) };
            try
            {
                return method.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { routine = routine, owner = owner };
            if (routine == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started on " + owner.name);
                co.done = true;
                return co;
            }
            _coroutines.Add(co);
            Resume(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in _coroutines)
                if (co.owner == owner) co.stopped = true;
        }

        static void Resume(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext()) { co.done = true; return; }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                co.done = true;
                return;
            }
            co.wait = co.routine.Current;
            co.frame = FrameCount;
            var seconds = co.wait as WaitForSeconds;
            if (seconds != null) co.until = Time.time + seconds.seconds;
        }

        /// <summary>Every yield resumes at the earliest on the next frame.</summary>
        static bool Ready(Coroutine co)
        {
            if (FrameCount <= co.frame) return false;
            if (co.wait is WaitForSeconds) return Time.time >= co.until - 1e-4f;
            if (co.wait is Coroutine) return ((Coroutine)co.wait).done;
            if (co.wait is AsyncOperation) return ((AsyncOperation)co.wait).isDone;
            return true;
        }

        internal static void DestroyLater(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !_toDestroy.Contains(obj)) _toDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                go.transform.Detach();
                MarkDestroyed(go);
                return;
            }
            var c = (Component)obj;
            c.gameObject.components.Remove(c);
            Finish(c);
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray()) MarkDestroyed(child.gameObject);
            foreach (var c in go.components.ToArray()) Finish(c);
            go._destroyed = true;
        }

        static void Finish(Component c)
        {
            var script = c as MonoBehaviour;
            if (script != null)
            {
                StopCoroutines(script);
                if (c._onEnabled) { c._onEnabled = false; Call(c, "OnDisable", null); }
                if (c._awake) Call(c, "OnDestroy", null);
            }
            c._destroyed = true;
        }

        /// <summary>
        /// A deep copy of the tree: each component a new instance, its public fields copied, and
        /// references into the copied tree pointed at the copy. The copy is a new root of the scene.
        /// </summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
            var copy = CloneTree(original, map);
            foreach (var pair in map)
            {
                if (!(pair.Key is Component)) continue;
                // Only public fields are copied, and of them only Object references, strings,
                // value types and nulls; lists and other reference types keep the new instance's
                // defaults, unlike Unity, which also copies serialized private fields and
                // collections.
                foreach (var field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    var value = field.GetValue(pair.Key);
                    Object target;
                    if (value is Object) field.SetValue(pair.Value, map.TryGetValue(value, out target) ? target : value);
                    else if (value == null || value is string || field.FieldType.IsValueType) field.SetValue(pair.Value, value);
                }
            }
            copy._isSceneRoot = true;
            Roots.Add(copy);
            Refresh(copy);
            return copy;
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, Object> map)
        {
            // The copy keeps the original's name, unlike Unity, which adds (Clone) to it.
            var go = new GameObject(source.name, false);
            go._active = source._active;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children) go.transform.Attach(CloneTree(child.gameObject, map).transform);
            return go;
        }
    }
}
