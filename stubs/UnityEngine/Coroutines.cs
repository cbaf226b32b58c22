// Stand-in for the engine's coroutines and yield instructions (UnityEngine), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each coroutine keeps a stack of enumerators, so a yielded IEnumerator runs nested until it
    /// ends. Start runs a coroutine to its first yield, and Step records what that yield waits for.
    /// Engine.RunFrame calls Resume in each frame phase, which steps the coroutines whose wait is
    /// over and ends those whose owner is gone or inactive. Finish steps any coroutine waiting on
    /// the finished one at once.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // A yield instruction the coroutine polls each frame until keepWaiting is false.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    // Waits in unscaled (simulated real) time; the wait starts when the coroutine first yields it.
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float seconds;
        float until = -1f;

        public WaitForSecondsRealtime(float time) { seconds = time; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0f) until = Time.realtimeSinceStartup + seconds;
                if (Time.realtimeSinceStartup < until) return true;
                until = -1f;
                return false;
            }
        }

        public override void Reset() => until = -1f;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;
        internal FramePhase waitPhase;
        internal int yieldFrame;
        internal bool readyThisFrame;
        internal float resumeAt;
        internal Coroutine waitingFor;

        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("StartCoroutine: routine is null");
            if (Object.IsNull(owner) || !owner._go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{(Object.IsNull(owner) ? "null" : owner.name)}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            running.Add(co);
            Step(co);
            return co;
        }

        // Runs the coroutine until its next yield and records what it waits for.
        static void Step(Coroutine co)
        {
            while (!co.finished)
            {
                var top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.finished) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                var y = top.Current;
                co.yieldFrame = Time.frameCount;
                co.waitingFor = null;
                co.resumeAt = 0f;
                co.readyThisFrame = false;
                switch (y)
                {
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        co.waitPhase = FramePhase.Update;
                        co.resumeAt = Time.time + w.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.waitPhase = FramePhase.EndOfFrame;
                        co.readyThisFrame = Engine.phase != FramePhase.Idle && Engine.phase < FramePhase.EndOfFrame;
                        return;
                    case WaitForFixedUpdate _:
                        // Resumed once per frame in the FixedUpdate slot, unlike Unity, which
                        // resumes after every physics step, and there can be none or several in
                        // one frame.
                        co.waitPhase = FramePhase.FixedUpdate;
                        return;
                    case Coroutine other when other != null && !other.finished:
                        co.waitPhase = FramePhase.Idle; // resumed when the other one finishes
                        co.waitingFor = other;
                        return;
                    default:
                        co.waitPhase = FramePhase.Update;
                        return;
                }
            }
        }

        static bool Ready(Coroutine co, FramePhase phase)
        {
            if (co.waitingFor != null || co.waitPhase != phase) return false;
            if (!(Time.frameCount > co.yieldFrame || co.readyThisFrame)) return false;
            return Time.time >= co.resumeAt;
        }

        internal static void Resume(FramePhase phase)
        {
            foreach (var co in running.ToArray())
            {
                if (co.finished) continue;
                if (Object.IsNull(co.owner) || !co.owner._go.activeInHierarchy)
                {
                    Finish(co);
                    continue;
                }
                if (Ready(co, phase)) Step(co);
            }
        }

        static void Finish(Coroutine co)
        {
            if (co.finished) return;
            co.finished = true;
            running.Remove(co);
            foreach (var waiter in running.ToArray())
                if (waiter.waitingFor == co && !waiter.finished)
                {
                    waiter.waitingFor = null;
                    Step(waiter);
                }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine co)
        {
            if (co != null && ReferenceEquals(co.owner, owner)) Finish(co);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in running.ToArray())
                if (ReferenceEquals(co.owner, owner) && ReferenceEquals(co.root, routine)) Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in running.ToArray())
                if (ReferenceEquals(co.owner, owner)) Finish(co);
        }
    }
}
