// Stand-in for Unity's engine: coroutines and the yield instructions (null, WaitForSeconds(Realtime),
// WaitForEndOfFrame, custom yield instructions, nested IEnumerators and Coroutines, async operations).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal bool m_Done;
        // What it waits on.
        internal object m_Wait;
        internal float m_ResumeTime;
        internal int m_YieldFrame;
        internal bool m_EndOfFrame;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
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
        private float m_WaitUntil = -1f;

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_WaitUntil) return true;
                m_WaitUntil = -1f;
                return false;
            }
        }

        public override void Reset() { m_WaitUntil = -1f; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;
        private Action<AsyncOperation> m_Completed;
        private bool m_CompletedRaised;

        internal AsyncOperation(bool register)
        {
            allowSceneActivation = true;
            if (register) PlayerLoop.AddOperation(this);
        }

        public bool isDone { get { return m_IsDone; } }
        public float progress { get { return m_IsDone ? 1f : m_Progress; } }
        public bool allowSceneActivation { get; set; }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_IsDone && m_CompletedRaised) value(this);
                else m_Completed += value;
            }
            remove { m_Completed -= value; }
        }

        // Called once a frame until done; the default finishes on the first frame after it began.
        internal virtual void Poll() { Finish(); }

        internal void Finish()
        {
            m_Progress = 1f;
            m_IsDone = true;
        }

        internal void RaiseCompleted()
        {
            if (m_CompletedRaised) return;
            m_CompletedRaised = true;
            if (m_Completed != null) m_Completed(this);
        }
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> s_All = new List<Coroutine>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            s_All.Add(c);
            owner.m_CoroutineCount++;
            Advance(c);
            return c;
        }

        public static void Stop(MonoBehaviour owner, IEnumerator routine, Coroutine coroutine, string methodName)
        {
            foreach (Coroutine c in s_All.ToArray())
            {
                if (c.m_Owner != owner || c.m_Done) continue;
                if ((routine != null && c.m_Root == routine) || (coroutine != null && c == coroutine) || (methodName != null && c.m_MethodName == methodName))
                {
                    Finish(c);
                }
            }
        }

        public static void Reset() { s_All.Clear(); }

        public static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_All.ToArray())
            {
                if (ReferenceEquals(c.m_Owner, owner) && !c.m_Done) Finish(c);
            }
        }

        private static void Finish(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            c.m_Owner.m_CoroutineCount--;
            s_All.Remove(c);
        }

        // Runs the coroutine until it waits on something or ends.
        private static void Advance(Coroutine c)
        {
            c.m_Wait = null;
            c.m_EndOfFrame = false;
            while (!c.m_Done)
            {
                if (c.m_Owner.m_Destroyed)
                {
                    Finish(c);
                    return;
                }
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0)
                    {
                        Finish(c);
                        // Coroutines waiting on this one go on at once, as in Unity.
                        foreach (Coroutine waiter in s_All.ToArray())
                        {
                            if (!waiter.m_Done && waiter.m_Wait == c) Advance(waiter);
                        }
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                c.m_YieldFrame = Time.frameCount;
                // WaitForFixedUpdate is handled like a null yield here, so the coroutine goes on
                // in the next frame's coroutine pass after Update, whereas Unity resumes it right
                // after the next FixedUpdate.
                if (y == null || y is WaitForFixedUpdate)
                {
                    c.m_Wait = null;
                    return;
                }
                WaitForSeconds seconds = y as WaitForSeconds;
                if (seconds != null)
                {
                    c.m_Wait = seconds;
                    c.m_ResumeTime = Time.time + seconds.m_Seconds;
                    return;
                }
                if (y is WaitForEndOfFrame)
                {
                    c.m_Wait = y;
                    c.m_EndOfFrame = true;
                    return;
                }
                Coroutine other = y as Coroutine;
                if (other != null)
                {
                    if (other.m_Done) continue;
                    c.m_Wait = other;
                    return;
                }
                AsyncOperation op = y as AsyncOperation;
                if (op != null)
                {
                    if (op.isDone) continue;
                    c.m_Wait = op;
                    return;
                }
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                c.m_Wait = null;
                return;
            }
        }

        private static bool Ready(Coroutine c)
        {
            if (c.m_YieldFrame >= Time.frameCount) return false;
            object w = c.m_Wait;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.time >= c.m_ResumeTime;
            Coroutine other = w as Coroutine;
            if (other != null) return other.m_Done;
            AsyncOperation op = w as AsyncOperation;
            if (op != null) return op.isDone;
            return true;
        }

        public static void RunFrame()
        {
            foreach (Coroutine c in s_All.ToArray())
            {
                if (c.m_Done || c.m_EndOfFrame) continue;
                if (Ready(c)) Advance(c);
            }
        }

        public static void RunEndOfFrame()
        {
            foreach (Coroutine c in s_All.ToArray())
            {
                if (!c.m_Done && c.m_EndOfFrame) Advance(c);
            }
        }
    }
}
