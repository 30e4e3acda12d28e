// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Invoke timers and coroutines of the MonoBehaviours; the frame loop runs what is due after Update.</summary>
    internal static class Scheduler
    {
        internal sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public Coroutine handle;
            public bool done, stopped;
            public int yieldFrame;
            public float resumeTime;
            public Routine waitRoutine;
            public AsyncOperation waitAsync;
            public readonly List<Routine> waiters = new List<Routine>();
        }

        sealed class PendingInvoke
        {
            public MonoBehaviour target;
            public string method;
            public float due;
        }

        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();

        internal static void Reset()
        {
            routines.Clear();
            invokes.Clear();
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay)
        {
            invokes.Add(new PendingInvoke { target = target, method = method, due = Time.time + delay });
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner, body = body };
            r.handle = new Coroutine(r);
            routines.Add(r);
            Advance(r);
            return r.handle;
        }

        /// <summary>Stops the coroutines of a behaviour (its object was deactivated or destroyed).</summary>
        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Routine r in routines)
                if (r.owner == (object)owner) r.done = r.stopped = true;
        }

        static void Advance(Routine r)
        {
            r.waitRoutine = null;
            r.waitAsync = null;
            r.resumeTime = float.NegativeInfinity;
            bool more;
            try { more = r.body.MoveNext(); }
            catch (Exception e) { Messages.LogException(e); more = false; }
            if (r.stopped) return;
            if (!more)
            {
                r.done = true;
                foreach (Routine waiter in r.waiters.ToArray())
                    if (!waiter.done && waiter.waitRoutine == r) Advance(waiter);
                return;
            }
            r.yieldFrame = Time.frameCount;
            object current = r.body.Current;
            if (current is WaitForSeconds wait) r.resumeTime = Time.time + wait.seconds;
            else if (current is Coroutine coroutine) r.waitRoutine = coroutine.routine;
            else if (current is IEnumerator nested) r.waitRoutine = Start(r.owner, nested).routine;
            else if (current is AsyncOperation operation) r.waitAsync = operation;
            if (r.waitRoutine != null && !r.waitRoutine.done) r.waitRoutine.waiters.Add(r);
        }

        /// <summary>Runs the Invoke calls and coroutine steps that are due in this frame.</summary>
        internal static void RunDue()
        {
            foreach (PendingInvoke call in invokes.ToArray())
            {
                if (call.due > Time.time) continue;
                invokes.Remove(call);
                if (call.target.destroyed) continue;
                if (!Messages.Send(call.target, call.method, null, false))
                    Debug.LogError("Trying to Invoke method: " + call.target.GetType().Name + "." + call.method + " couldn't be called.");
            }

            foreach (Routine r in routines.ToArray())
            {
                if (r.done) continue;
                if (r.owner.destroyed) { r.done = r.stopped = true; continue; }
                if (r.waitRoutine != null && !r.waitRoutine.done) continue;
                if (r.waitAsync != null && !r.waitAsync.isDone) continue;
                if (Time.frameCount <= r.yieldFrame || Time.time < r.resumeTime) continue;
                Advance(r);
            }
            routines.RemoveAll(r => r.done);
        }
    }
}
