// Stand-in for Unity's player loop, Time, Input, Application and SceneManager: the host drives it one frame
// at a time. Not the Unity engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.01f;
        static int frames;

        // One frame: time and mouse, Start, Update, physics, tweens (LateUpdate), then a pending scene load.
        public static void Frame()
        {
            frames++;
            Time.time = frames * FrameTime;
            Time.deltaTime = FrameTime;
            Input.down = Input.mouseHeld && !Input.held;
            Input.up = !Input.mouseHeld && Input.held;
            Input.held = Input.mouseHeld;
            foreach (var b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (var b in Behaviours().Where(b => b.started))
            {
                Send(b, "Update");
            }
            Physics.Step(FrameTime);
            foreach (var b in Behaviours().Where(b => b.started))
            {
                Send(b, "LateUpdate");
            }
            SceneManager.LoadPending();
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameTime); i++)
            {
                Frame();
            }
        }

        internal static MonoBehaviour[] Behaviours() => Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToArray();

        // Messages are found by name on the script's own class, public or private, as Unity does.
        internal static void Send(MonoBehaviour target, string message, params object[] args)
        {
            try
            {
                target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        // Set by the host: whether mouse button 0 is held during the next frames.
        public static bool mouseHeld;
        internal static bool held, down, up;

        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }

    public static class Application
    {
        public static event Action quitting;
        public static void Quit() => quitting?.Invoke();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        // The host registers one builder a scene name; it makes the scene's objects as the scene file would.
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static string active, pending;

        public static Scene GetActiveScene() => new Scene { name = active };

        // Takes effect at the end of the frame.
        public static void LoadScene(string name) => pending = name;

        internal static void LoadPending()
        {
            if (pending == null)
            {
                return;
            }
            objects.SelectMany(o => o.components.Append<Object>(o)).ToList().ForEach(o => o.destroyed = true);
            objects.Clear();
            active = pending;
            pending = null;
            builders[active]();
            foreach (var b in Engine.Behaviours())
            {
                Engine.Send(b, "Awake");
            }
        }
    }
}
