// Stand-in for Unity's coroutines: Coroutine and the yield instructions, resumed by the frame loop after Update.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>
    /// Waits on scaled time; may be yielded more than once.
    /// </summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal StubEngine.Coroutines.Wait kind;
        internal double until;
        internal object waitOn;
        internal int yieldFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }
}

namespace StubEngine
{
    /// <summary>
    /// Running coroutines in start order. A coroutine runs at once up to its first yield; a nested
    /// IEnumerator runs inside it; every wait ends at a later frame's resume point.
    /// </summary>
    internal static class Coroutines
    {
        internal enum Wait
        {
            NextFrame,
            ScaledTime,
            Routine,
            Operation
        }

        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException(nameof(routine));
            }
            if (owner.go == null || owner.destroyed || !owner.go.activeInHierarchy)
            {
                Console.Error.WriteLine("[engine] Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine);
            running.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running)
            {
                if (ReferenceEquals(c.owner, owner))
                {
                    c.done = true;
                }
            }
        }

        internal static void ResumeAll()
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (!c.done && Ready(c))
                {
                    Advance(c);
                }
            }
        }

        internal static void Compact()
        {
            running.RemoveAll(c => c.done);
        }

        private static bool Ready(Coroutine c)
        {
            if (Time.frameCount <= c.yieldFrame)
            {
                return false;
            }
            switch (c.kind)
            {
                case Wait.ScaledTime:
                    return Time.timeAsDouble + 1e-6 >= c.until;
                case Wait.Routine:
                    return ((Coroutine)c.waitOn).done;
                case Wait.Operation:
                    return ((AsyncOperation)c.waitOn).isDone;
                default:
                    return true;
            }
        }

        // A coroutine waiting on another one goes on in the same frame the other one ends.
        private static void ResumeWaiters(Coroutine finished)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (!c.done && c.kind == Wait.Routine && ReferenceEquals(c.waitOn, finished))
                {
                    Advance(c);
                }
            }
        }

        private static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0)
                {
                    c.done = true;
                    ResumeWaiters(c);
                    return;
                }
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Lifecycle.Report(e);
                    c.done = true;
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    continue;
                }
                object y = top.Current;
                c.yieldFrame = Time.frameCount;
                c.waitOn = null;
                if (y is WaitForSeconds w)
                {
                    c.kind = Wait.ScaledTime;
                    c.until = Time.timeAsDouble + w.seconds;
                    return;
                }
                if (y is Coroutine other)
                {
                    c.kind = Wait.Routine;
                    c.waitOn = other;
                    return;
                }
                if (y is AsyncOperation op)
                {
                    c.kind = Wait.Operation;
                    c.waitOn = op;
                    return;
                }
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                // Any other yielded value, null included, waits one frame. Unity resumes its own
                // instructions, such as WaitForEndOfFrame or WaitForFixedUpdate, at other points
                // in the frame, and this stub does not tell them apart.
                c.kind = Wait.NextFrame;
                return;
            }
        }
    }
}
