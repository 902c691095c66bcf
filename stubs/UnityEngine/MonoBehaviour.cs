// Stand-in for the Unity engine: MonoBehaviour, coroutines, yield instructions and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool lcAwoken;
        [NonSerialized] internal bool lcEnabled;
        [NonSerialized] internal bool lcStarted;

        public Coroutine StartCoroutine(IEnumerator routine) { return Scheduler.Start(this, routine); }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.owner, this)) Scheduler.Stop(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Scheduler.running.ToArray())
                if (ReferenceEquals(c.owner, this) && c.routine == routine) Scheduler.Stop(c);
        }

        /// <summary>
        /// The body is empty in this stub, while Unity stops the coroutines on this behaviour that
        /// were started under that method name.
        /// </summary>
        public void StopCoroutine(string methodName) { }

        public void StopAllCoroutines() { Scheduler.StopAll(this); }

        public void Invoke(string methodName, float time) { Scheduler.Invoke(this, methodName, time); }

        public void CancelInvoke() { Scheduler.CancelInvoke(this); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int wait;
        internal double until;
        internal int yieldFrame;
        internal int readyFrame;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // Runs coroutines and Invoke calls at their frame phases (see EngineHost.Frame).
    internal static class Scheduler
    {
        internal const int NextFrame = 0, Seconds = 1, EndOfFrame = 2, Fixed = 3, Nested = 4;

        sealed class InvokeCall
        {
            internal MonoBehaviour target;
            internal string method;
            internal double due;
            internal bool cancelled;
        }

        internal static readonly List<Coroutine> running = new List<Coroutine>();
        static readonly List<InvokeCall> invokes = new List<InvokeCall>();

        internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb, routine = routine };
            running.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e)
            {
                EngineHost.LogException(e);
                more = false;
            }
            if (c.done) return;
            if (!more)
            {
                c.done = true;
                running.Remove(c);
                foreach (Coroutine w in c.waiters.ToArray())
                    if (!w.done && w.wait == Nested) Step(w);
                return;
            }
            object y = c.routine.Current;
            int frame = Time.frameCount;
            c.yieldFrame = frame;
            Coroutine nested = y as Coroutine;
            if (y is WaitForSeconds ws)
            {
                c.wait = Seconds;
                c.until = Time.Timer + ws.seconds;
            }
            else if (y is WaitForEndOfFrame)
            {
                c.wait = EndOfFrame;
                c.readyFrame = EngineHost.inFrame && EngineHost.phase < 7 ? frame : frame + 1;
            }
            else if (y is WaitForFixedUpdate)
            {
                c.wait = Fixed;
                c.readyFrame = EngineHost.inFrame && EngineHost.phase < 3 ? frame : frame + 1;
            }
            else if (nested != null && !nested.done)
            {
                c.wait = Nested;
                nested.waiters.Add(c);
            }
            else c.wait = NextFrame;
        }

        internal static void Stop(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
        }

        internal static void StopAll(MonoBehaviour mb)
        {
            for (int i = running.Count - 1; i >= 0; i--)
                if (ReferenceEquals(running[i].owner, mb))
                {
                    running[i].done = true;
                    running.RemoveAt(i);
                }
        }

        internal static void Invoke(MonoBehaviour mb, string method, float delay)
        {
            invokes.Add(new InvokeCall { target = mb, method = method, due = Time.Timer + delay });
        }

        internal static void CancelInvoke(MonoBehaviour mb)
        {
            for (int i = invokes.Count - 1; i >= 0; i--)
                if (ReferenceEquals(invokes[i].target, mb))
                {
                    invokes[i].cancelled = true;
                    invokes.RemoveAt(i);
                }
        }

        // Phase 3 (Fixed) and phase 7 (EndOfFrame): coroutines waiting for that point of the frame.
        internal static void RunReady(int wait)
        {
            foreach (Coroutine c in running.ToArray())
                if (!c.done && c.wait == wait && Time.frameCount >= c.readyFrame) Step(c);
        }

        // Phase 5: due invokes, then coroutines waiting a frame or for seconds.
        internal static void RunUpdate()
        {
            foreach (InvokeCall i in invokes.ToArray())
            {
                if (i.cancelled || !Time.Due(i.due)) continue;
                invokes.Remove(i);
                if (!i.target.objDestroyed) EngineHost.CallByName(i.target, i.method);
            }
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done || Time.frameCount <= c.yieldFrame) continue;
                if (c.wait == NextFrame || (c.wait == Seconds && Time.Due(c.until))) Step(c);
            }
        }
    }
}
