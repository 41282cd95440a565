// Stand-in for UnityEngine coroutines (engine types Coroutine, YieldInstruction, WaitForSeconds, WaitForSecondsRealtime, WaitForEndOfFrame, AsyncOperation): run by EngineLoop after Update.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>
    /// In Unity this derives from CustomYieldInstruction and has keepWaiting; here it has no base
    /// class, and Advance recognises it by its type.
    /// </summary>
    public class WaitForSecondsRealtime
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A scene load or unload; EngineLoop moves it on (SceneManager).</summary>
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Unity's AsyncOperation also has a completed event and a priority, which this stub leaves
        /// out.
        /// </summary>
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, Realtime, EndOfFrame, Routine, Operation }
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal Wait m_Wait;
        internal int m_Frame;
        internal float m_Until;
        internal object m_On;
        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine };
            c.m_Stack.Push(routine);
            s_All.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in s_All) if (c.m_Owner == owner && c.m_Routine == routine) c.m_Done = true;
        }

        internal static void StopAll(Component owner)
        {
            foreach (Coroutine c in s_All) if (ReferenceEquals(c.m_Owner, owner)) c.m_Done = true;
        }

        /// <summary>Runs the routine until its next yield; a yielded IEnumerator runs nested in place.</summary>
        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { c.m_Done = true; EngineLoop.Report(e); return; }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) c.m_Done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                c.m_Frame = Time.frameCount;
                c.m_On = y;
                if (y is WaitForSeconds ws) { c.m_Wait = Coroutine.Wait.Seconds; c.m_Until = Time.time + ws.m_Seconds; }
                else if (y is WaitForSecondsRealtime wr) { c.m_Wait = Coroutine.Wait.Realtime; c.m_Until = Time.realtimeSinceStartup + wr.waitTime; }
                else if (y is WaitForEndOfFrame) c.m_Wait = Coroutine.Wait.EndOfFrame;
                else if (y is Coroutine) c.m_Wait = Coroutine.Wait.Routine;
                else if (y is AsyncOperation) c.m_Wait = Coroutine.Wait.Operation;
                else c.m_Wait = Coroutine.Wait.NextFrame;
                return;
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            switch (c.m_Wait)
            {
                // These resume only in the pass that EngineLoop makes after LateUpdate, whereas
                // Unity resumes them after the frame has been rendered.
                case Coroutine.Wait.EndOfFrame: return endOfFrame;
                case Coroutine.Wait.Routine: return !endOfFrame && ((Coroutine)c.m_On).m_Done;
                case Coroutine.Wait.Operation: return !endOfFrame && ((AsyncOperation)c.m_On).isDone;
                case Coroutine.Wait.Seconds: return !endOfFrame && Time.frameCount > c.m_Frame && Time.time >= c.m_Until;
                case Coroutine.Wait.Realtime: return !endOfFrame && Time.frameCount > c.m_Frame && Time.realtimeSinceStartup >= c.m_Until;
                default: return !endOfFrame && Time.frameCount > c.m_Frame;
            }
        }

        /// <summary>One pass over the running coroutines (after Update, or at the end of the frame).</summary>
        internal static void Pass(bool endOfFrame)
        {
            foreach (Coroutine c in s_All.ToArray())
            {
                if (c.m_Done) continue;
                if (IsNullOwner(c)) { c.m_Done = true; continue; }
                if (Ready(c, endOfFrame)) Advance(c);
            }
            s_All.RemoveAll(c => c.m_Done);
        }

        static bool IsNullOwner(Coroutine c) { return c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.activeInHierarchy; }
    }
}
