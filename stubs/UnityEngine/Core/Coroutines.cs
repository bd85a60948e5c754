// Stand-in for Unity's coroutine scheduler and yield instructions (null, WaitForSeconds, end of frame, fixed update, nested routines).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal int yieldFrame;
        internal EngineLoop.Phase yieldPhase;
        internal float resumeTime;
        internal bool done;
        internal bool running;
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (Object.IsNull(owner) || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner != null ? owner.name : "") + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            all.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            if (co.running) return;
            co.running = true;
            try
            {
                while (co.stack.Count > 0 && !co.done)
                {
                    IEnumerator top = co.stack.Peek();
                    bool more;
                    try { more = top.MoveNext(); }
                    catch (System.Exception ex)
                    {
                        EngineLoop.Report(ex, co.owner, "coroutine");
                        co.done = true;
                        break;
                    }
                    if (co.done) break;
                    if (!more) { co.stack.Pop(); continue; }
                    object y = top.Current;
                    if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                    co.waitingOn = y;
                    co.yieldFrame = Time.frameCount;
                    co.yieldPhase = EngineLoop.phase;
                    if (y is WaitForSeconds ws) co.resumeTime = Time.time + ws.seconds;
                    return;
                }
                co.done = true;
                all.Remove(co);
            }
            finally { co.running = false; }
        }

        static bool Ready(Coroutine co, EngineLoop.Phase phase)
        {
            object y = co.waitingOn;
            bool later = Time.frameCount > co.yieldFrame;
            if (y is WaitForEndOfFrame) return phase == EngineLoop.Phase.EndOfFrame && (later || co.yieldPhase != EngineLoop.Phase.EndOfFrame);
            if (phase != EngineLoop.Phase.Update) return false;
            if (y is WaitForFixedUpdate) return false;
            if (y is WaitForSeconds) return later && Time.time >= co.resumeTime;
            if (y is Coroutine inner) return inner.done;
            if (y is AsyncOperation op) return op.isDone;
            return later;
        }

        static void Resume(EngineLoop.Phase phase, System.Func<Coroutine, bool> ready)
        {
            foreach (Coroutine co in all.ToList())
            {
                if (co.done || co.running) continue;
                if (Object.IsNull(co.owner)) { co.done = true; all.Remove(co); continue; }
                if (ready(co)) Advance(co);
            }
        }

        internal static void ResumeUpdate() { Resume(EngineLoop.Phase.Update, co => Ready(co, EngineLoop.Phase.Update)); }

        internal static void ResumeEndOfFrame() { Resume(EngineLoop.Phase.EndOfFrame, co => Ready(co, EngineLoop.Phase.EndOfFrame)); }

        internal static void ResumeFixed() { Resume(EngineLoop.Phase.Other, co => co.waitingOn is WaitForFixedUpdate); }

        internal static void Stop(MonoBehaviour owner, Coroutine co)
        {
            if (co == null || co.owner != (object)owner) return;
            co.done = true;
            all.Remove(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in all.Where(c => c.owner == (object)owner).ToList()) Stop(owner, co);
        }

        internal static void Clear() { all.Clear(); }
    }
}
