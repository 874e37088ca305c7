// Stand-in for the Unity engine's player loop, time and input: the host runs frames and says
// what is held; behaviours, coroutines and tweens are moved here as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>(), keysThisFrame = new HashSet<KeyCode>(), keysLastFrame = new HashSet<KeyCode>();
        static bool mouseHeld, mouseThisFrame, mouseLastFrame;

        /// <summary>Set by the host: where the mouse is.</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>Set by the host: whether mouse button 0 is held from the next frame on.</summary>
        public static void SetMouseButton(bool held) => mouseHeld = held;

        /// <summary>Set by the host: whether the key is held from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (held) heldKeys.Add(key); else heldKeys.Remove(key);
        }

        public static bool GetMouseButtonDown(int button) => button == 0 && mouseThisFrame && !mouseLastFrame;
        public static bool GetMouseButtonUp(int button) => button == 0 && !mouseThisFrame && mouseLastFrame;
        public static bool GetKey(KeyCode key) => keysThisFrame.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysThisFrame.Contains(key) && !keysLastFrame.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !keysThisFrame.Contains(key) && keysLastFrame.Contains(key);

        internal static void BeginFrame()
        {
            mouseLastFrame = mouseThisFrame;
            mouseThisFrame = mouseHeld;
            keysLastFrame.Clear();
            keysLastFrame.UnionWith(keysThisFrame);
            keysThisFrame.Clear();
            keysThisFrame.UnionWith(heldKeys);
        }

        internal static void Reset()
        {
            mouseHeld = mouseThisFrame = mouseLastFrame = false;
            heldKeys.Clear();
            keysThisFrame.Clear();
            keysLastFrame.Clear();
            mousePosition = default;
        }
    }

    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static double now;
        static int frameCount;

        /// <summary>Every object in the scene, in the order it joined.</summary>
        public static IReadOnlyList<GameObject> Objects => objects;

        /// <summary>Empties the scene and resets time, input, coroutines and tweens, as loading a scene does.</summary>
        public static void LoadEmptyScene()
        {
            objects.Clear();
            started.Clear();
            coroutines.Clear();
            DG.Tweening.DOTween.Clear();
            Input.Reset();
            now = frameCount = 0;
            Time.time = Time.deltaTime = 0;
        }

        /// <summary>
        /// Runs one frame of the given length: Start for each active behaviour that has not started,
        /// Update for each active behaviour, then the coroutines that are due, then the tweens.
        /// </summary>
        public static void RunFrame(float seconds)
        {
            now += seconds;
            frameCount++;
            Time.time = (float)now;
            Time.deltaTime = seconds;
            Input.BeginFrame();

            var behaviours = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (var behaviour in behaviours)
            {
                if (behaviour.gameObject.activeInHierarchy && started.Add(behaviour)) Call(behaviour, "Start");
            }
            foreach (var behaviour in behaviours.Where(b => b.gameObject.activeInHierarchy))
            {
                Call(behaviour, "Update");
            }
            foreach (var coroutine in coroutines.ToList())
            {
                if (coroutine.frame < frameCount && now >= coroutine.resumeAt && coroutine.owner.gameObject.activeInHierarchy && !Step(coroutine))
                {
                    coroutines.Remove(coroutine);
                }
            }
            DG.Tweening.DOTween.Update();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            if (Step(coroutine)) coroutines.Add(coroutine);
            return coroutine;
        }

        /// <summary>Runs the coroutine to its next yield; false once it has ended.</summary>
        static bool Step(Coroutine coroutine)
        {
            if (!coroutine.routine.MoveNext()) return false;
            coroutine.frame = frameCount;
            coroutine.resumeAt = now + (coroutine.routine.Current is WaitForSeconds wait ? wait.seconds : 0);
            return true;
        }

        /// <summary>Calls the behaviour's own Start or Update, which scripts declare private.</summary>
        static void Call(MonoBehaviour behaviour, string message)
        {
            var method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (method != null) ((Action)Delegate.CreateDelegate(typeof(Action), behaviour, method))();
        }
    }
}
