// Stand-in for Unity's coroutines and yield instructions: resumed by EngineLoop after Update (end of frame for WaitForEndOfFrame).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float waitUntilTime = -1f;

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntilTime < 0f) waitUntilTime = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < waitUntilTime;
                if (!wait) waitUntilTime = -1f;
                return wait;
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();

        // what the coroutine waits for
        internal int minFrame;
        internal double resumeTime = double.NegativeInfinity;
        internal bool endOfFrame;
        internal Coroutine waitCoroutine;
        internal AsyncOperation waitOperation;

        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            running.Add(co);
            Step(co);
            return co;
        }

        static void Finish(Coroutine co)
        {
            if (co.finished) return;
            co.finished = true;
            running.Remove(co);
            Coroutine[] waiters = co.waiters.ToArray();
            co.waiters.Clear();
            foreach (Coroutine w in waiters)
            {
                if (!w.finished && w.waitCoroutine == co)
                {
                    w.waitCoroutine = null;
                    if (OwnerAlive(w)) Step(w);
                    else Finish(w);
                }
            }
        }

        static bool OwnerAlive(Coroutine co) { return !co.owner.destroyed && co.owner.gameObject.activeInHierarchy; }

        // Runs the coroutine until its next yield and records what that yield waits for.
        static void Step(Coroutine co)
        {
            while (!co.finished)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co.owner);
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
                if (Wait(co, top.Current)) return;
            }
        }

        // false when the coroutine goes on at once (a nested routine, a coroutine that already ended)
        static bool Wait(Coroutine co, object yielded)
        {
            co.minFrame = Time.frameCount + 1;
            co.resumeTime = double.NegativeInfinity;
            co.endOfFrame = false;
            co.waitCoroutine = null;
            co.waitOperation = null;

            var nested = yielded as IEnumerator;
            if (nested != null)
            {
                co.stack.Push(nested);
                return false;
            }
            var other = yielded as Coroutine;
            if (other != null)
            {
                if (other.finished) return false;
                co.waitCoroutine = other;
                other.waiters.Add(co);
                return true;
            }
            var seconds = yielded as WaitForSeconds;
            if (seconds != null)
            {
                co.resumeTime = Time.timeAsDouble + seconds.seconds;
                return true;
            }
            if (yielded is WaitForEndOfFrame)
            {
                co.endOfFrame = true;
                co.minFrame = EngineLoop.inFrame && !EngineLoop.inEndOfFrame ? Time.frameCount : Time.frameCount + 1;
                return true;
            }
            var op = yielded as AsyncOperation;
            if (op != null)
            {
                co.waitOperation = op;
                return true;
            }
            return true;
        }

        static bool Ready(Coroutine co, bool endOfFramePhase)
        {
            if (co.waitCoroutine != null) return false;
            if (co.endOfFrame != endOfFramePhase) return false;
            if (co.waitOperation != null) return co.waitOperation.isDone;
            if (Time.frameCount < co.minFrame) return false;
            return Time.timeAsDouble >= co.resumeTime;
        }

        static void RunWaiting(bool endOfFramePhase)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.finished) continue;
                if (!OwnerAlive(co))
                {
                    Finish(co);
                    continue;
                }
                if (Ready(co, endOfFramePhase)) Step(co);
            }
        }

        internal static void RunPhase() { RunWaiting(false); }
        internal static void RunEndOfFrame() { RunWaiting(true); }

        internal static void Stop(MonoBehaviour owner, Coroutine co)
        {
            if (co != null && co.owner == owner) Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            if (!running.Exists(co => co.owner == owner)) return;
            foreach (Coroutine co in running.ToArray())
            {
                if (co.owner == owner) Finish(co);
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine co in running) co.finished = true;
            running.Clear();
        }
    }
}
