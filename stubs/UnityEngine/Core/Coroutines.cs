// Stands in for Unity's engine: the coroutine and Invoke scheduler run by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal Coroutine m_parent;
        internal bool m_done;
        internal object m_wait;
        internal float m_resumeAt;
        internal int m_frame;
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> s_running = new List<Coroutine>();
        private static readonly List<(MonoBehaviour owner, string method, float at)> s_invokes = new List<(MonoBehaviour, string, float)>();

        internal static void Clear()
        {
            s_running.Clear();
            s_invokes.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, Coroutine parent = null)
        {
            var c = new Coroutine { m_owner = owner, m_routine = routine, m_parent = parent };
            s_running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_running.ToArray())
            {
                if (c.m_owner == (object)owner && match(c))
                {
                    Finish(c, false);
                }
            }
        }

        private static void Finish(Coroutine c, bool resumeParent)
        {
            c.m_done = true;
            s_running.Remove(c);
            if (resumeParent && c.m_parent != null && !c.m_parent.m_done && c.m_parent.m_wait == c)
            {
                Step(c.m_parent);
            }
        }

        private static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.m_routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (c.m_done)
            {
                return;
            }
            if (!more)
            {
                Finish(c, true);
                return;
            }
            object y = c.m_routine.Current;
            c.m_wait = y;
            c.m_frame = Time.frameCount;
            if (y is WaitForSeconds w)
            {
                c.m_resumeAt = Time.time + w.m_seconds;
            }
            else if (y is IEnumerator e)
            {
                c.m_wait = Start(c.m_owner, e, c);
            }
            else if (y is Coroutine child && !child.m_done)
            {
                child.m_parent = c;
            }
        }

        // After Update (endOfFrame false) or at the end of the frame.
        internal static void Run(bool endOfFrame)
        {
            foreach (Coroutine c in s_running.ToArray())
            {
                if (c.m_done || c.m_frame == Time.frameCount && !endOfFrame)
                {
                    continue;
                }
                object w = c.m_wait;
                bool ready = endOfFrame ? w is WaitForEndOfFrame
                    : w is WaitForSeconds ? Time.time >= c.m_resumeAt - 1e-5f
                    : w is Coroutine child ? child.m_done
                    : !(w is WaitForEndOfFrame);
                if (ready)
                {
                    Step(c);
                }
            }
            if (!endOfFrame)
            {
                RunInvokes();
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time) => s_invokes.Add((owner, method, Time.time + time));

        internal static void CancelInvokes(MonoBehaviour owner) => s_invokes.RemoveAll(i => i.owner == (object)owner);

        private static void RunInvokes()
        {
            foreach (var inv in s_invokes.ToArray())
            {
                if (Time.time < inv.at - 1e-5f)
                {
                    continue;
                }
                s_invokes.Remove(inv);
                if (inv.owner)
                {
                    var m = EngineHost.FindMessage(inv.owner.GetType(), inv.method);
                    if (m != null)
                    {
                        EngineHost.Call(inv.owner, m, null);
                    }
                }
            }
        }
    }
}
