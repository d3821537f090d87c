// Stands in for Unity's engine: the frame loop, time, input, the log and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Stand-in only: what the Unity player does each frame. A frame is one fixed step: pending
    /// Awake, then Start, then FixedUpdate, the physics step, the coroutines, then Update; deferred
    /// Destroy and a requested scene load at its end.
    /// </summary>
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine, string name)> coroutines = new();
        static readonly List<(GameObject target, float time)> doomed = new();
        static readonly HashSet<MonoBehaviour> awoken = new(), started = new();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();

        public static void Frame()
        {
            SceneManager.LoadPending();
            foreach (var script in Scripts())
                if (awoken.Add(script))
                    Send(script, "Awake");
            foreach (var script in Scripts())
                if (script.enabled && started.Add(script))
                    Send(script, "Start");
            Update("FixedUpdate");
            Physics2D.Step();
            // Each coroutine advances one step every frame whatever it yielded, so a
            // WaitForSeconds lasts one frame here, where Unity resumes it only once that wait is
            // over.
            foreach (var coroutine in coroutines.ToArray())
                if (coroutines.Remove(coroutine) && coroutine.owner.gameObject.activeInHierarchy && coroutine.routine.MoveNext())
                    coroutines.Add(coroutine);
            Update("Update");
            foreach (var doom in doomed.Where(d => d.time <= Time.time).ToArray())
            {
                doomed.Remove(doom);
                Remove(doom.target);
            }
            // Every frame lasts exactly fixedDeltaTime, so FixedUpdate runs once per frame here,
            // where Unity's frame time varies and FixedUpdate may run several times or not at all.
            Time.time += Time.deltaTime;
            SceneManager.LoadPending();
        }

        public static List<T> Active<T>() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        internal static void Clear()
        {
            objects.Clear();
            coroutines.Clear();
            doomed.Clear();
            awoken.Clear();
            started.Clear();
        }

        internal static void Destroy(GameObject target, float time) => doomed.Add((target, time));

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine.MoveNext())
                coroutines.Add((owner, routine, name));
        }

        /// <summary>Sends a message to every script of the object that has a method of that name.</summary>
        internal static void Message(GameObject target, string name, object argument)
        {
            foreach (var script in target.components.OfType<MonoBehaviour>().ToArray())
                Send(script, name, argument);
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var method))
                methods[(type, name)] = method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return method;
        }

        static List<MonoBehaviour> Scripts() => Active<MonoBehaviour>();

        static void Update(string name)
        {
            foreach (var script in Scripts())
                if (script.enabled && started.Contains(script) && script.gameObject.activeInHierarchy)
                    Send(script, name);
        }

        static void Send(MonoBehaviour script, string name, params object[] arguments) =>
            Method(script.GetType(), name)?.Invoke(script, arguments);

        static void Remove(GameObject target)
        {
            foreach (var child in target.transform.children.ToArray())
                Remove(child.gameObject);
            target.transform.parent = null;
            objects.Remove(target);
            coroutines.RemoveAll(c => c.owner.gameObject == target);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float fixedDeltaTime => 0.02f;
        public static float deltaTime => fixedDeltaTime;
    }

    public static class Input
    {
        static readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public static Vector3 mousePosition;

        /// <summary>Stand-in only: holds an axis or button at a value; 0 releases it.</summary>
        public static void Set(string name, float value) => values[name] = value;

        /// <summary>
        /// A name never set reads 0 here, where Unity throws for an axis not set up in its input
        /// settings.
        /// </summary>
        public static float GetAxis(string name) => values.GetValueOrDefault(name);
        public static bool GetButton(string name) => GetAxis(name) != 0;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// Draws nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 direction, Color color) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name;
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> scenes = new();
        static int active = -1, pending = -1;

        /// <summary>Stand-in only: adds a scene to the build order, as code that makes its objects.</summary>
        public static void Register(string name, Action build) => scenes.Add((name, build));

        public static void LoadScene(string name) => LoadScene(scenes.FindIndex(s => s.name == name));
        public static void LoadScene(int index) => pending = index;
        public static Scene GetActiveScene() => new Scene { buildIndex = active, name = scenes[active].name };

        internal static void LoadPending()
        {
            if (pending < 0)
                return;
            active = pending;
            pending = -1;
            Engine.Clear();
            Physics2D.contacts.Clear();
            scenes[active].build();
        }
    }
}
