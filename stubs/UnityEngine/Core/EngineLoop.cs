// Stand-in for the Unity engine (not the engine itself): the frame loop that the host (player/) or a test ticks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// One frame: Start for new behaviours, Update, due Invokes, coroutines, LateUpdate, coroutines
    /// waiting for the end of the frame, then the objects destroyed during the frame.
    /// </summary>
    public static partial class EngineLoop
    {
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly HashSet<Behaviour> registered = new HashSet<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Scheduled> scheduled = new List<Scheduled>();
        static readonly Queue<Action> mainThreadQueue = new Queue<Action>();

        class Scheduled
        {
            public float at;
            public float repeat = -1f;
            public Action action;
            public MonoBehaviour owner;
            public string method;
        }

        /// <summary>The frame each Tick simulates when the caller gives no time (60 frames a second).</summary>
        public const float DefaultDeltaTime = 1f / 60f;

        internal static void Register(Behaviour b) { if (registered.Add(b)) behaviours.Add(b); }
        internal static void Unregister(Behaviour b) { if (registered.Remove(b)) behaviours.Remove(b); }
        internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }
        internal static void Schedule(float delay, Action action) { scheduled.Add(new Scheduled { at = Time.time + delay, action = action }); }

        /// <summary>Hands an action from another thread to the next frame.</summary>
        public static void Post(Action action) { lock (mainThreadQueue) mainThreadQueue.Enqueue(action); }

        /// <summary>Runs one frame of dt seconds (before Time.timeScale).</summary>
        public static void Tick(float dt = DefaultDeltaTime)
        {
            Time.Advance(dt);
            while (true)
            {
                Action a;
                lock (mainThreadQueue) { if (mainThreadQueue.Count == 0) break; a = mainThreadQueue.Dequeue(); }
                a();
            }
            foreach (var b in behaviours.ToArray())
            {
                if (b is MonoBehaviour mb && !mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Messages.Invoke(mb, "Start", null);
                }
            }
            Broadcast("Update");
            RunScheduled();
            RunCoroutines(false);
            Broadcast("LateUpdate");
            RunCoroutines(true);
            foreach (var o in destroyQueue.ToArray()) o.DestroyNow();
            destroyQueue.Clear();
        }

        /// <summary>Ticks frames of dt until the given seconds of game time have passed.</summary>
        public static void Run(float seconds, float dt = DefaultDeltaTime)
        {
            int frames = Mathf.Max(1, Mathf.CeilToInt(seconds / dt - 0.0001f));
            for (int i = 0; i < frames; i++) Tick(dt);
        }

        /// <summary>Ticks frames until the condition holds or maxFrames pass; true if it held.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 6000, float dt = DefaultDeltaTime, int sleepMs = 0)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Tick(dt);
                if (sleepMs > 0) System.Threading.Thread.Sleep(sleepMs);
            }
            return condition();
        }

        /// <summary>Destroys every object and forgets every coroutine: a fresh scene.</summary>
        public static void ResetScene()
        {
            GameObject.DestroyAll();
            // A fresh start runs at normal speed, whatever slow motion the last scene left.
            Time.timeScale = 1f;
            behaviours.Clear();
            registered.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            scheduled.Clear();
            lock (mainThreadQueue) mainThreadQueue.Clear();
        }

        static void Broadcast(string message)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (b is MonoBehaviour mb && mb.started && mb.isActiveAndEnabled)
                    Messages.Invoke(mb, message, null);
            }
        }

        static void RunScheduled()
        {
            foreach (var s in scheduled.ToArray())
            {
                if (s.at > Time.time) continue;
                if (s.owner != null && (s.owner.destroyed || !s.owner.gameObject.activeInHierarchy))
                {
                    if (s.owner.destroyed) scheduled.Remove(s);
                    continue;
                }
                if (s.repeat > 0f) s.at += s.repeat; else scheduled.Remove(s);
                if (s.action != null) s.action();
                else Messages.Invoke(s.owner, s.method, null);
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) { coroutines.Remove(c); continue; }
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; coroutines.Remove(c); continue; }
                if (endOfFrame ? !c.WaitsForEndOfFrame : (c.WaitsForEndOfFrame || !c.Ready)) continue;
                c.Step();
                if (c.done) coroutines.Remove(c);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine(owner, routine, methodName);
            coroutines.Add(c);
            c.Step();
            if (c.done) coroutines.Remove(c);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            if (routine == null) return;
            routine.done = true;
            coroutines.Remove(routine);
        }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in coroutines.Where(c => c.owner == owner && c.root == routine).ToArray()) StopCoroutine(owner, c);
        }
        internal static void StopCoroutine(MonoBehaviour owner, string methodName)
        {
            foreach (var c in coroutines.Where(c => c.owner == owner && c.methodName == methodName).ToArray()) StopCoroutine(owner, c);
        }
        internal static void StopCoroutinesOf(Behaviour owner)
        {
            foreach (var c in coroutines.Where(c => c.owner == owner).ToArray()) StopCoroutine(null, c);
        }

        internal static void ScheduleInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            scheduled.Add(new Scheduled { at = Time.time + time, repeat = repeat, owner = owner, method = method });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            scheduled.RemoveAll(s => s.owner == owner && (method == null || s.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return scheduled.Any(s => s.owner == owner && (method == null || s.method == method));
        }

        // The app leaving and coming back to the foreground, as the device tells the engine.
        /// <summary>
        /// The app goes to the background: every active behaviour gets OnApplicationFocus(false),
        /// then OnApplicationPause(true).
        /// </summary>
        public static void Pause()
        {
            SendToAll("OnApplicationFocus", false);
            SendToAll("OnApplicationPause", true);
        }

        /// <summary>
        /// The app comes back: OnApplicationPause(false), then OnApplicationFocus(true).
        /// </summary>
        public static void Resume()
        {
            SendToAll("OnApplicationPause", false);
            SendToAll("OnApplicationFocus", true);
        }

        static void SendToAll(string message, bool value)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (b is MonoBehaviour mb && mb.isActiveAndEnabled)
                    Messages.Invoke(mb, message, value);
            }
        }
    }
}
