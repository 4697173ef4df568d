// Stand-in for the Unity engine's player loop: object registry, life cycle
// (Awake/OnEnable/Start/Update/OnGUI/OnDisable/OnDestroy), destroy and the frame order. Not the real engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Engine
    {
        internal const double Eps = 1e-6;
        /// <summary>
        /// Unlike Unity's player loop, there is no FixedUpdate or LateUpdate step, so those methods
        /// are never called on any behaviour.
        /// </summary>
        internal enum Phase { None, Messages, Start, Update, Invoke, Coroutines, AnimEvents, GUI, EndOfFrame, Destroy, Load }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static double time;
        internal static int frame;
        internal static bool inFrame;
        internal static Phase phase;

        sealed class Queued { public int frame; public Action action; }
        sealed class PendingDestroy { public Object target; public double due; }
        static readonly List<Queued> queued = new List<Queued>();
        static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
        internal static string pendingLoad;

        // Runs at the start of the next frame (native messages, ad callbacks).
        internal static void NextFrame(Action action) => queued.Add(new Queued { frame = frame + 1, action = action });

        internal static Component CreateComponent(GameObject go, Type type)
        {
            var c = (Component)Reflect.New(type);
            c.go = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            return c;
        }

        // OnEnable/OnDisable, each sent once per change of state.
        static void SetEnabledState(MonoBehaviour mb, bool on)
        {
            if (mb.onEnabled == on) return;
            mb.onEnabled = on;
            Reflect.Call(mb, on ? "OnEnable" : "OnDisable");
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Reflect.Call(mb, "Awake");
            }
            if (!mb.destroyed && mb.enabled && mb.go.activeInHierarchy) SetEnabledState(mb, true);
        }

        // Awake/OnEnable for the object and its active children, parents before children.
        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb && !mb.destroyed) Wake(mb);
                else if (c is Animator a && !a.destroyed) a.Resume();
            }
            foreach (var child in go.tr.children.ToArray())
                if (ReferenceEquals(child.parentT, go.tr) && child.go.activeInHierarchy) Activate(child.go);
        }

        // OnDisable for the object and its active children; their coroutines and animation events stop.
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb) SetEnabledState(mb, false);
            Coroutines.StopWhere(co => ReferenceEquals(co.owner.go, go));
            Animator.DropEvents(a => ReferenceEquals(a.go, go));
            foreach (var child in go.tr.children.ToArray())
                if (child.go.active && !child.go.destroyed) Deactivate(child.go);
        }

        internal static void ActivationChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was == now) return;
            if (now) Activate(go);
            else Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour mb && mb.awoken && !mb.destroyed && mb.go.activeInHierarchy)
                SetEnabledState(mb, mb.enabled);
            if (b is Animator a) a.Resume();
        }

        internal static void Reparent(Transform t, Transform p)
        {
            if (t.destroyed || ReferenceEquals(p, t.parentT)) return;
            if (!(p is null) && p.destroyed) p = null;
            for (var a = p; !(a is null); a = a.parentT)
            {
                if (ReferenceEquals(a, t))
                {
                    Debug.LogError("SetParent: cannot parent '" + t.name + "' under itself or its child");
                    return;
                }
            }
            bool was = t.go.activeInHierarchy;
            Attach(t, p);
            ActivationChanged(t.go, was);
        }

        // Moves t under p (last sibling) with no callbacks.
        internal static void Attach(Transform t, Transform p)
        {
            t.parentT?.children.Remove(t);
            t.parentT = p;
            p?.children.Add(t);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            destroys.Add(new PendingDestroy { target = obj, due = time + Math.Max(0f, t) });
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyObject(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                default:
                    // Objects that are neither GameObjects nor components, such as
                    // ScriptableObjects, are only flagged as destroyed here; Unity also sends them
                    // OnDisable and OnDestroy.
                    obj.destroyed = true;
                    break;
            }
        }

        static void DestroyObject(GameObject go)
        {
            if (go.destroying) return;
            go.destroying = true;
            if (go.activeInHierarchy) Deactivate(go);
            SendOnDestroy(go);
            Attach(go.tr, null);
            MarkDestroyed(go);
        }

        static void SendOnDestroy(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Reflect.Call(mb, "OnDestroy");
            foreach (var child in go.tr.children.ToArray()) SendOnDestroy(child.go);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (var c in go.components.ToArray()) Drop(c);
            foreach (var child in go.tr.children.ToArray()) MarkDestroyed(child.go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                SetEnabledState(mb, false);
                if (mb.awoken) Reflect.Call(mb, "OnDestroy");
            }
            c.go.components.Remove(c);
            Drop(c);
        }

        static void Drop(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                Coroutines.StopWhere(co => ReferenceEquals(co.owner, mb));
                Invokes.Cancel(mb, null);
            }
            if (c is Animator a) Animator.DropEvents(x => ReferenceEquals(x, a));
        }

        // Destroys every root object not kept by DontDestroyOnLoad.
        internal static void UnloadScene()
        {
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.tr.parentT is null && !go.keepOnLoad) DestroyNow(go);
        }

        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.go.activeInHierarchy;

        internal static void Frame(float frameTime)
        {
            if (inFrame) throw new InvalidOperationException("Host.Frame() cannot be called from inside a frame");
            WWW.Pace(frameTime);
            inFrame = true;
            try
            {
                frame++;
                time += frameTime;
                WWW.Latch();

                phase = Phase.Messages;
                var due = queued.Where(q => q.frame <= frame).ToList();
                queued.RemoveAll(q => q.frame <= frame);
                foreach (var q in due)
                {
                    try { q.action(); }
                    catch (Exception e) { Debug.LogException(e); }
                }

                phase = Phase.Start;
                foreach (var mb in behaviours.ToArray())
                {
                    if (Live(mb) && mb.awoken && !mb.started && mb.enabled)
                    {
                        mb.started = true;
                        Reflect.Call(mb, "Start");
                    }
                }

                phase = Phase.Update;
                foreach (var mb in behaviours.ToArray())
                    if (Live(mb) && mb.started && mb.enabled) Reflect.Call(mb, "Update");

                phase = Phase.Invoke;
                Invokes.RunDue();

                phase = Phase.Coroutines;
                Coroutines.RunDue();

                phase = Phase.AnimEvents;
                Animator.RunDue();

                phase = Phase.GUI;
                // OnGUI runs once per frame in this stub, while Unity calls it at least once per
                // GUI event, for layout and repaint.
                foreach (var mb in behaviours.ToArray())
                    if (Live(mb) && mb.started && mb.enabled) Reflect.Call(mb, "OnGUI");

                phase = Phase.EndOfFrame;
                Coroutines.RunEndOfFrame();

                phase = Phase.Destroy;
                var dueDestroys = destroys.Where(d => time + Eps >= d.due).ToList();
                destroys.RemoveAll(d => dueDestroys.Contains(d));
                foreach (var d in dueDestroys) DestroyNow(d.target);

                phase = Phase.Load;
                if (pendingLoad != null)
                {
                    string scene = pendingLoad;
                    pendingLoad = null;
                    Application.DoLoad(scene);
                }
            }
            finally
            {
                inFrame = false;
                phase = Phase.None;
            }
        }

        // Drops every object without callbacks and clears all queues.
        internal static void Reset()
        {
            foreach (var go in objects)
                foreach (var c in go.components) c.destroyed = go.destroyed = true;
            objects.Clear();
            behaviours.Clear();
            queued.Clear();
            destroys.Clear();
            pendingLoad = null;
            Coroutines.Reset();
            Invokes.Reset();
            Animator.DropEvents(a => true);
            WWW.Reset();
            time = 0;
            frame = 0;
            inFrame = false;
            phase = Phase.None;
        }
    }
}
