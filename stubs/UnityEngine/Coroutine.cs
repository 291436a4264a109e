// Stand-in for the Unity engine's coroutines: Coroutine, YieldInstruction and the wait instructions,
// stepped by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal bool m_Done;
        internal int m_LastFrame = -1;
        internal float m_WaitUntil = -1f;
        internal bool m_Realtime, m_EndOfFrame;
        internal Coroutine m_WaitFor, m_Nested;
        internal AsyncOperation m_WaitOp;
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
    }

    public sealed class WaitForSeconds : YieldInstruction { internal readonly float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Step has no case for this type, so in this stub a coroutine that yields it resumes on the
    /// next frame, as after yielding null, unlike Unity, which resumes it after the next
    /// fixed-timestep update.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_End;
        public WaitForSecondsRealtime(float time) { m_End = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < m_End;
    }
    public sealed class WaitUntil : CustomYieldInstruction { readonly Func<bool> m_P; public WaitUntil(Func<bool> predicate) { m_P = predicate; } public override bool keepWaiting => !m_P(); }
    public sealed class WaitWhile : CustomYieldInstruction { readonly Func<bool> m_P; public WaitWhile(Func<bool> predicate) { m_P = predicate; } public override bool keepWaiting => m_P(); }

    // Work that finishes outside the frame loop (scene loads, web requests); a coroutine yielding it waits until isDone.
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        public virtual bool isDone => m_IsDone;
        /// <summary>
        /// Progress is only ever 0 or 1 in this stub, unlike Unity, which reports fractional
        /// progress while the operation is still loading.
        /// </summary>
        public virtual float progress => isDone ? 1f : 0f;
        internal void Complete() { m_IsDone = true; }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_All = new List<Coroutine>();
        internal static bool WaitingOnOutside { get; private set; }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            s_All.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var c in s_All.ToArray()) if (c.m_Owner == (object)owner && !c.m_Done && which(c)) Finish(c, false);
        }

        static void Finish(Coroutine c, bool resumeWaiters)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            s_All.Remove(c);
            if (c.m_Nested != null) Finish(c.m_Nested, false);
            foreach (var w in c.m_Waiters.ToArray()) { w.m_WaitFor = null; if (resumeWaiters && !w.m_Done) Step(w); }
            c.m_Waiters.Clear();
        }

        static void Step(Coroutine c)
        {
            c.m_LastFrame = Time.frameCount;
            c.m_WaitUntil = -1f; c.m_EndOfFrame = false; c.m_WaitOp = null; c.m_WaitFor = null; c.m_Nested = null;
            bool more;
            try { more = c.m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e, c.m_Owner); more = false; }
            if (!more || c.m_Done) { Finish(c, true); return; }
            switch (c.m_Routine.Current)
            {
                case WaitForSeconds w: c.m_WaitUntil = Time.time + w.m_Seconds; c.m_Realtime = false; break;
                case WaitForEndOfFrame _: c.m_EndOfFrame = true; break;
                case Coroutine other: if (!other.m_Done) { c.m_WaitFor = other; other.m_Waiters.Add(c); } break;
                case AsyncOperation op: c.m_WaitOp = op; break;
                case IEnumerator nested:
                    if (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.activeInHierarchy) break;
                    var n = new Coroutine { m_Owner = c.m_Owner, m_Routine = nested };
                    s_All.Add(n);
                    c.m_Nested = n; c.m_WaitFor = n; n.m_Waiters.Add(c);
                    Step(n);
                    break;
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.m_Done || c.m_WaitFor != null) return false;
            if (c.m_EndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (c.m_LastFrame == Time.frameCount) return false;
            if (c.m_WaitOp != null) return c.m_WaitOp.isDone;
            if (c.m_WaitUntil >= 0f) return Time.time >= c.m_WaitUntil;
            return true;
        }

        internal static void Run(bool endOfFrame)
        {
            bool outside = false;
            foreach (var c in s_All.ToArray())
            {
                if (c.m_Done) continue;
                if (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.activeInHierarchy) { Finish(c, false); continue; }
                if (Ready(c, endOfFrame)) Step(c);
                if (!c.m_Done && (c.m_WaitOp != null || c.m_Routine is CustomYieldInstruction)) outside = true;
            }
            if (!endOfFrame) WaitingOnOutside = outside;
        }
    }
}
