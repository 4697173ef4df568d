// Stand-in for UnityEngine (Unity engine): coroutines, yield instructions and Invoke. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // Waited on until keepWaiting is false (checked once a frame).
    public abstract class CustomYieldInstruction
    {
        /// <summary>
        /// Unity's CustomYieldInstruction implements IEnumerator, but this one does not. The
        /// scheduler reads keepWaiting itself once a frame, starting on the frame after the yield.
        /// </summary>
        public abstract bool keepWaiting { get; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Custom, Routine }

        internal MonoBehaviour owner;
        internal IEnumerator root;          // as given to StartCoroutine
        internal string methodName;         // when started by name
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();  // nested IEnumerators
        internal bool done;
        internal Wait wait;
        internal int resumeFrame;
        internal double resumeTime;
        internal object waitingOn;          // the yielded value
        internal readonly List<Coroutine> waiters = new List<Coroutine>();

        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (owner.destroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            if (routine == null) throw new NullReferenceException("StartCoroutine: routine is null");
            var c = new Coroutine { owner = owner, root = routine, methodName = name };
            c.stack.Push(routine);
            all.Add(c);
            Step(c);
            return c;
        }

        static bool Alive(Coroutine c) => !c.owner.destroyed && c.owner.go.activeInHierarchy;

        // Runs the coroutine until its next yield (nested IEnumerators run in place).
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                SetWait(c, y);
                return;
            }
        }

        static void SetWait(Coroutine c, object y)
        {
            c.waitingOn = y;
            c.resumeFrame = Engine.frame + 1;
            switch (y)
            {
                case WaitForSeconds w:
                    c.wait = Coroutine.Wait.Seconds;
                    c.resumeTime = Engine.time + w.seconds;
                    break;
                case WaitForEndOfFrame _:
                    c.wait = Coroutine.Wait.EndOfFrame;
                    if (Engine.inFrame && Engine.phase < Engine.Phase.EndOfFrame) c.resumeFrame = Engine.frame;
                    break;
                case CustomYieldInstruction _:
                    c.wait = Coroutine.Wait.Custom;
                    break;
                case Coroutine other when !other.done:
                    c.wait = Coroutine.Wait.Routine;
                    other.waiters.Add(c);
                    break;
                default:
                    c.wait = Coroutine.Wait.Frame;
                    break;
            }
        }

        // A finished coroutine resumes the ones waiting on it at once.
        static void Finish(Coroutine c)
        {
            c.done = true;
            all.Remove(c);
            foreach (var w in c.waiters.ToArray())
            {
                if (w.done || w.wait != Coroutine.Wait.Routine || w.waitingOn != c) continue;
                if (Alive(w)) Step(w);
                else Stop(w);
            }
        }

        static void Stop(Coroutine c)
        {
            c.done = true;
            all.Remove(c);
            foreach (var w in c.waiters)
            {
                if (w.done || w.waitingOn != c) continue;
                w.wait = Coroutine.Wait.Frame;
                w.resumeFrame = Engine.frame + 1;
            }
        }

        internal static void StopWhere(Func<Coroutine, bool> match)
        {
            foreach (var c in all.Where(match).ToArray()) Stop(c);
        }

        static bool Due(Coroutine c)
        {
            if (Engine.frame < c.resumeFrame) return false;
            switch (c.wait)
            {
                case Coroutine.Wait.Frame: return true;
                case Coroutine.Wait.Seconds: return Engine.time + Engine.Eps >= c.resumeTime;
                case Coroutine.Wait.Custom: return !((CustomYieldInstruction)c.waitingOn).keepWaiting;
                default: return false;
            }
        }

        internal static void RunDue()
        {
            foreach (var c in all.ToArray())
            {
                if (c.done || c.wait == Coroutine.Wait.EndOfFrame || c.wait == Coroutine.Wait.Routine) continue;
                if (!Alive(c)) { Stop(c); continue; }
                bool due = false;
                try { due = Due(c); }
                catch (Exception e) { Debug.LogException(e); Stop(c); }
                if (due) Step(c);
            }
        }

        internal static void RunEndOfFrame()
        {
            foreach (var c in all.ToArray())
            {
                if (c.done || c.wait != Coroutine.Wait.EndOfFrame || Engine.frame < c.resumeFrame) continue;
                if (Alive(c)) Step(c);
                else Stop(c);
            }
        }

        internal static void Reset()
        {
            foreach (var c in all) c.done = true;
            all.Clear();
        }
    }

    internal static class Invokes
    {
        sealed class Entry { public MonoBehaviour owner; public string method; public double due; public bool removed; }

        static readonly List<Entry> all = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float delay)
        {
            if (Reflect.Pick(Reflect.Methods(owner.GetType(), method), null, false) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            all.Add(new Entry { owner = owner, method = method, due = Engine.time + delay });
        }

        internal static void RunDue()
        {
            foreach (var e in all.ToArray())
            {
                if (e.removed) continue;
                if (e.owner.destroyed) { Remove(e); continue; }
                if (Engine.time + Engine.Eps < e.due) continue;
                Remove(e);
                Reflect.Call(e.owner, e.method);
            }
        }

        static void Remove(Entry e)
        {
            e.removed = true;
            all.Remove(e);
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (var e in all.ToArray())
                if (ReferenceEquals(e.owner, owner) && (method == null || e.method == method)) Remove(e);
        }

        internal static void Reset()
        {
            foreach (var e in all) e.removed = true;
            all.Clear();
        }
    }
}
