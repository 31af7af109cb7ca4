// Stand-in for the Unity engine (not the engine itself): coroutines and the instructions they yield.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class YieldInstruction { }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed partial class WaitForEndOfFrame : YieldInstruction { }
    public sealed partial class WaitForFixedUpdate : YieldInstruction { }

    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public partial class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public sealed partial class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public sealed partial class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }

        // A wait of some seconds that only count while a condition holds.
        /// <summary>Waits until the seconds have passed, counting only the frames in which countWhile holds.</summary>
        public WaitUntil(float seconds, Func<bool> countWhile) : this(Counter(seconds, countWhile)) { }

        /// <summary>
        /// Unity's WaitUntil takes only a predicate. This extra counter adds Time.deltaTime at most
        /// once per frame, however often it is polled. Those seconds therefore follow timeScale,
        /// and frames in which countWhile is false add nothing.
        /// </summary>
        static Func<bool> Counter(float seconds, Func<bool> countWhile)
        {
            float counted = 0f;
            int lastFrame = Time.frameCount;
            return () =>
            {
                if (Time.frameCount != lastFrame)
                {
                    lastFrame = Time.frameCount;
                    if (countWhile()) counted += Time.deltaTime;
                }
                return counted >= seconds;
            };
        }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// In this stub progress jumps straight from 0 to 1. Unity reports progress in between, and
        /// it holds at 0.9 while allowSceneActivation is false.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
    }

    /// <summary>A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what the top one waits for.</summary>
    public sealed partial class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        float resumeAt;
        int resumeFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            this.owner = owner;
            this.root = root;
            this.methodName = methodName;
            stack.Push(root);
        }

        internal bool WaitsForEndOfFrame { get { return waitingFor is WaitForEndOfFrame; } }

        internal bool Ready
        {
            get
            {
                if (Time.frameCount < resumeFrame) return false;
                switch (waitingFor)
                {
                    case null: return Time.frameCount >= resumeFrame;
                    case WaitForSeconds _: return Time.time >= resumeAt;
                    case Coroutine c: return c.done;
                    case AsyncOperation op: return op.isDone;
                    // WaitForFixedUpdate falls into this case, so here it resumes on the next
                    // frame. Unity resumes it after the next physics step.
                    default: return Time.frameCount >= resumeFrame;
                }
            }
        }

        /// <summary>Runs the coroutine up to its next wait.</summary>
        internal void Step()
        {
            waitingFor = null;
            while (!done)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested) { stack.Push(nested); continue; }
                waitingFor = current;
                resumeFrame = Time.frameCount + 1;
                if (current is WaitForSeconds w) resumeAt = Time.time + w.m_Seconds;
                return;
            }
        }
    }
}
