// Stand-in for the Unity engine: the frame loop, coroutines, time, input, resources and quitting,
// with the few host-only members (Engine, Input.SetButton, Resources.Add) that drive them.
// Not Unity's code; see README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine: the start step, loading assets and running frames.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frameCount;

        /// <summary>
        /// Calls every RuntimeInitializeOnLoadMethod(BeforeSceneLoad) method of the scripts, as the
        /// engine does before the first scene.
        /// </summary>
        public static void Start(params Assembly[] scripts)
        {
            const BindingFlags all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (MethodInfo method in scripts.SelectMany(a => a.GetTypes()).SelectMany(t => t.GetMethods(all)))
                if (method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()?.loadType == RuntimeInitializeLoadType.BeforeSceneLoad)
                    method.Invoke(null, null);
        }

        /// <summary>
        /// Runs the asset's OnEnable, as when the engine loads it.
        /// </summary>
        public static void Load(ScriptableObject asset) => Send(asset, "OnEnable");

        /// <summary>
        /// One frame: pending Starts, then every Update, then the coroutines started before it.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            frameCount++;
            MonoBehaviour[] live = behaviours.Where(b => b.isActiveAndEnabled).ToArray();
            foreach (MonoBehaviour behaviour in live.Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in live.Where(b => b.isActiveAndEnabled))
                Send(behaviour, "Update");
            foreach (Coroutine coroutine in coroutines.ToArray().Where(c => c.frame != frameCount))
                coroutine.Step();
            coroutines.RemoveAll(c => c.done);
            Input.down.Clear();
        }

        /// <summary>
        /// Unloads the scene, its behaviours getting OnDisable and OnDestroy as in the engine, and
        /// forgets the input, the resources and what was played, for a new scene.
        /// </summary>
        public static void Reset()
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.isActiveAndEnabled) Send(behaviour, "OnDisable");
                if (behaviour.awoken) Send(behaviour, "OnDestroy");
            }
            behaviours.Clear();
            coroutines.Clear();
            Input.held.Clear();
            Input.down.Clear();
            Resources.assets.Clear();
            AudioSource.played.Clear();
            Application.hasQuit = false;
        }

        internal static Coroutine Run(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);
            coroutine.Step();
            if (!coroutine.done) coroutines.Add(coroutine);
            return coroutine;
        }

        /// <summary>
        /// Calls the target's message method, public or not, if its class has one.
        /// </summary>
        internal static void Send(object target, string message)
        {
            MethodInfo method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (method != null) ((Action)method.CreateDelegate(typeof(Action), target))();
        }
    }

    public sealed class Coroutine
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly int frame = Engine.frameCount;
        float wait;

        internal Coroutine(IEnumerator routine)
        {
            stack.Push(routine);
        }

        internal bool done => stack.Count == 0;

        /// <summary>
        /// Resumes until the next yield: null waits a frame, WaitForSeconds waits game time and a
        /// yielded IEnumerator runs nested, the outer routine going on when it ends.
        /// </summary>
        internal void Step()
        {
            if (wait > 0 && (wait -= Time.deltaTime) > 0) return;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext()) stack.Pop();
                else if (top.Current is IEnumerator nested) stack.Push(nested);
                else
                {
                    wait = (top.Current as WaitForSeconds)?.seconds ?? 0;
                    return;
                }
            }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        internal static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>();

        public static bool GetButton(string buttonName) => held.Contains(buttonName);

        /// <summary>
        /// True only in the frame the button went down.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);

        /// <summary>
        /// Host only: holds or lets go of a button before the next frame.
        /// </summary>
        public static void SetButton(string buttonName, bool pressed)
        {
            if (!pressed) held.Remove(buttonName);
            else if (held.Add(buttonName)) down.Add(buttonName);
        }
    }

    public static class Application
    {
        /// <summary>
        /// Set once the program has asked to quit, for the host to read.
        /// </summary>
        public static bool hasQuit { get; internal set; }

        public static void Quit() => hasQuit = true;
    }

    public static class Resources
    {
        internal static readonly List<(string path, Object asset)> assets = new List<(string, Object)>();

        /// <summary>
        /// Host only: puts an asset under a Resources folder.
        /// </summary>
        public static void Add(string path, Object asset) => assets.Add((path.TrimEnd('/'), asset));

        public static T[] LoadAll<T>(string path) where T : Object =>
            assets.Where(a => a.path == path.TrimEnd('/')).Select(a => a.asset).OfType<T>().ToArray();
    }
}
