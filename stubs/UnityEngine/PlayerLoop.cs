// Plain stand-in for the Unity engine's player loop: the one entry of the host and the tests into the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs frames: Awake, Start, FixedUpdate (once a frame), Update, coroutines, Invoke, LateUpdate, OnGUI, end-of-frame coroutines,
    /// destruction and scene loads, with messages found by name on the scripts.
    /// </summary>
    public static class PlayerLoop
    {
        internal sealed class Invocation
        {
            internal string MethodName;
            internal float At;
            internal float Repeat;
        }

        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly List<(Object target, float at)> _destroyQueue = new List<(Object, float)>();
        private static readonly List<MonoBehaviour> _awakeQueue = new List<MonoBehaviour>();

        /// <summary>
        /// Seconds of game time one frame lasts.
        /// </summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>
        /// Builds the objects of a scene by name; the host sets it. Called with Awake deferred until it returns.
        /// </summary>
        public static Action<string> SceneBuilder;

        /// <summary>
        /// While true, Awake waits until the scene is built, as when Unity loads a scene.
        /// </summary>
        internal static bool Loading;

        /// <summary>
        /// Clears the scene and all engine state.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.SceneObjects.ToArray())
            {
                go.DestroyNow();
            }
            GameObject.SceneObjects.Clear();
            _destroyQueue.Clear();
            _awakeQueue.Clear();
            Loading = false;
            Time.Reset();
            Input.Reset();
            Application.Reset();
            Screen.Reset();
            GUIRecorder.Reset();
            Debug.Lines.Clear();
            RenderSettings.Reset();
        }

        /// <summary>
        /// Builds objects as a scene load does: their Awake runs once the action has set them up.
        /// </summary>
        public static void Build(Action build)
        {
            bool wasLoading = Loading;
            Loading = true;
            try
            {
                build();
            }
            finally
            {
                Loading = wasLoading;
            }
            if (!wasLoading)
            {
                AwakeDeferred();
            }
        }

        /// <summary>
        /// Runs frames for the given seconds of game time (unscaled by timeScale).
        /// </summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !Application.HasQuit; i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// Runs one frame.
        /// </summary>
        public static void Frame()
        {
            Time.Advance(FrameTime);
            foreach (MonoBehaviour mb in Live())
            {
                if (!mb._started && mb.enabled && mb._awoken)
                {
                    mb._started = true;
                    Call(mb, "Start", null, false, true);
                }
            }
            foreach (MonoBehaviour mb in Live())
            {
                if (mb._started && mb.enabled)
                {
                    // FixedUpdate runs exactly once per frame here, with no fixed timestep, unlike
                    // Unity, which runs it zero, one or several times a frame by fixedDeltaTime.
                    Call(mb, "FixedUpdate", null, false);
                }
            }
            foreach (MonoBehaviour mb in Live())
            {
                if (mb._started && mb.enabled)
                {
                    Call(mb, "Update", null, false);
                }
            }
            foreach (MonoBehaviour mb in Live())
            {
                foreach (Invocation inv in mb.Invocations.ToArray())
                {
                    if (Time.time >= inv.At && mb.Invocations.Contains(inv))
                    {
                        if (inv.Repeat < 0)
                        {
                            mb.Invocations.Remove(inv);
                        }
                        else
                        {
                            inv.At += Math.Max(inv.Repeat, FrameTime);
                        }
                        Call(mb, inv.MethodName, null, false);
                    }
                }
            }
            StepCoroutines(false);
            foreach (MonoBehaviour mb in Live())
            {
                if (mb._started && mb.enabled)
                {
                    Call(mb, "LateUpdate", null, false);
                }
            }
            GUIRecorder.BeginFrame();
            foreach (MonoBehaviour mb in Live())
            {
                if (mb._started && mb.enabled)
                {
                    // OnGUI is called once per frame here, whereas Unity calls it for each GUI
                    // event, so several times a frame.
                    Call(mb, "OnGUI", null, false);
                }
            }
            GUIRecorder.EndFrame();
            StepCoroutines(true);
            // Delayed destroys run here after the end-of-frame coroutines, whereas Unity destroys
            // after the Update loop and before rendering, so before WaitForEndOfFrame resumes.
            foreach (var entry in _destroyQueue.ToArray())
            {
                if (entry.at <= Time.time)
                {
                    _destroyQueue.Remove(entry);
                    if (entry.target != null)
                    {
                        entry.target.DestroyNow();
                    }
                }
            }
            Application.EndFrame();
            Input.EndFrame();
        }

        /// <summary>
        /// Removes every object, then builds the named scene.
        /// </summary>
        internal static void LoadScene(string name)
        {
            // Root objects are destroyed at once inside the call, and the new scene is built
            // before it returns, whereas Unity completes a scene load in the following frame.
            foreach (GameObject go in GameObject.SceneObjects.ToArray())
            {
                if (go != null && go.transform.parent == null)
                {
                    go.DestroyNow();
                }
            }
            _destroyQueue.RemoveAll(e => e.target == null);
            Time.LevelLoaded();
            Debug.Log("Loaded scene \"" + name + "\"");
            Build(() => SceneBuilder?.Invoke(name));
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (MonoBehaviour mb in Live())
            {
                foreach (Coroutine c in mb.Coroutines.ToArray())
                {
                    if (endOfFrame ? c.AtEndOfFrame && !c.Done : c.Ready)
                    {
                        c.Step();
                    }
                }
                mb.Coroutines.RemoveAll(c => c.Done);
            }
        }

        /// <summary>
        /// The scripts on active objects, in the order they were made.
        /// </summary>
        private static List<MonoBehaviour> Live()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.SceneObjects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.Components.ToArray())
                    {
                        if (c is MonoBehaviour mb && !mb._destroyed)
                        {
                            list.Add(mb);
                        }
                    }
                }
            }
            return list;
        }

        internal static void DestroyLater(Object target, float at)
        {
            _destroyQueue.Add((target, at));
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                _awakeQueue.Add(mb);
                if (!Loading)
                {
                    AwakeDeferred();
                }
            }
        }

        internal static void AwakeDeferred()
        {
            while (_awakeQueue.Count > 0)
            {
                MonoBehaviour mb = _awakeQueue[0];
                _awakeQueue.RemoveAt(0);
                if (!mb._awoken && !mb._destroyed && mb.gameObject.activeInHierarchy)
                {
                    mb._awoken = true;
                    Call(mb, "Awake", null, false, true);
                    if (mb.enabled && !mb._destroyed)
                    {
                        Call(mb, "OnEnable", null, false);
                    }
                }
            }
        }

        internal static void Activated(GameObject go)
        {
            foreach (Transform t in go.transform.AllChildren())
            {
                if (!t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in t.gameObject.Components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        if (!mb._awoken)
                        {
                            _awakeQueue.Add(mb);
                        }
                        else if (mb.enabled)
                        {
                            Call(mb, "OnEnable", null, false);
                        }
                    }
                }
            }
            if (!Loading)
            {
                AwakeDeferred();
            }
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (Transform t in go.transform.AllChildren())
            {
                foreach (Component c in t.gameObject.Components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        mb.StopAllCoroutines();
                        if (mb._awoken && mb.enabled)
                        {
                            Call(mb, "OnDisable", null, false);
                        }
                    }
                }
            }
        }

        internal static void Removed(MonoBehaviour mb)
        {
            mb.StopAllCoroutines();
            if (mb._awoken && mb.enabled)
            {
                Call(mb, "OnDisable", null, false);
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb._awoken)
            {
                Call(mb, mb.enabled ? "OnEnable" : "OnDisable", null, false);
            }
        }

        /// <summary>
        /// Sends OnApplicationQuit to every script.
        /// </summary>
        internal static void SendQuit()
        {
            foreach (MonoBehaviour mb in Live())
            {
                Call(mb, "OnApplicationQuit", null, false);
            }
        }

        /// <summary>
        /// The method of this name on the type or its bases, public or not.
        /// </summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null)
                {
                    break;
                }
            }
            _methods[(type, name)] = found;
            return found;
        }

        internal static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            return System.Convert.ChangeType(value, type);
        }

        /// <summary>
        /// Calls a message on a script; an exception is logged and the frame goes on. A method that returns
        /// IEnumerator is started as a coroutine when allowed (Start, messages sent by SendMessage).
        /// </summary>
        internal static bool Call(MonoBehaviour mb, string name, object value, bool withValue, bool coroutine = false)
        {
            MethodInfo method = FindMethod(mb.GetType(), name);
            if (method == null)
            {
                return false;
            }
            try
            {
                object[] args = method.GetParameters().Length == 0 ? null : new[] { Convert(value, method.GetParameters()[0].ParameterType) };
                object result = method.Invoke(mb, args);
                if (result is System.Collections.IEnumerator routine)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }
    }
}
