// Stand-in for UnityEngine.Animator (Unity engine). No real animation: states played and parameters
// are recorded, and a host-given table of animation events stands in for the clips. Not the real engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        sealed class EventEntry { public string state, method; public float delay; public object argument; }
        sealed class TransitionEntry { public string parameter, state; public bool value; }
        sealed class PendingEvent
        {
            public Animator animator;
            public int layer, frame;
            public double time;
            public string method;
            public object argument;
        }

        // The clips' events and the controller's transitions: part of the object, copied by Instantiate.
        List<EventEntry> events = new List<EventEntry>();
        List<TransitionEntry> transitions = new List<TransitionEntry>();

        [NonSerialized] Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] Dictionary<int, string> states = new Dictionary<int, string>();
        [NonSerialized] Dictionary<int, float> weights = new Dictionary<int, float>();
        [NonSerialized] List<string> played = new List<string>();
        [NonSerialized] Dictionary<int, string> deferred = new Dictionary<int, string>();

        static readonly List<PendingEvent> pending = new List<PendingEvent>();

        // Raised on every Play/CrossFade (and transition), for hosts that print what happens.
        public static event Action<Animator, string> StatePlayed;

        // Every state played, all layers, in order.
        public List<string> PlayedStates => played;

        // The last state played on that layer (-1 counts as 0); null when none.
        public string GetState(int layer = 0) => states.TryGetValue(Math.Max(0, layer), out var s) ? s : null;

        // When `state` is played on this animator, `method` is sent (SendMessage, receiver required)
        // to this object `delay` seconds of game time later; delay 0 fires at the next frame's event phase.
        public void AddEvent(string state, string method, float delay = 0f, object argument = null)
            => events.Add(new EventEntry { state = state, method = method, delay = delay, argument = argument });

        // A controller transition: SetBool changing `boolParameter` to `value` plays `state`.
        public void AddTransition(string boolParameter, bool value, string state)
            => transitions.Add(new TransitionEntry { parameter = boolParameter, value = value, state = state });

        // Playing a state replaces the layer's clip: the pending events of the previous state on that
        // layer are dropped. A state played while the animator is inactive or disabled starts (its
        // events counted from then) when the animator becomes active and enabled.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int l = Math.Max(0, layer);
            pending.RemoveAll(p => ReferenceEquals(p.animator, this) && p.layer == l);
            deferred.Remove(l);
            states[l] = stateName;
            played.Add(stateName);
            if (isActiveAndEnabled) Schedule(l, stateName);
            else deferred[l] = stateName;
            StatePlayed?.Invoke(this, stateName);
        }

        void Schedule(int layer, string stateName)
        {
            foreach (var e in events.Where(e => e.state == stateName).ToArray())
            {
                pending.Add(new PendingEvent
                {
                    animator = this, layer = layer, method = e.method, argument = e.argument,
                    frame = Engine.frame + 1, time = Engine.time + e.delay
                });
            }
        }

        internal void Resume()
        {
            if (!isActiveAndEnabled || deferred.Count == 0) return;
            var starting = deferred.ToArray();
            deferred.Clear();
            foreach (var kv in starting) Schedule(kv.Key, kv.Value);
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1,
            float normalizedTimeOffset = float.NegativeInfinity)
            => Play(stateName, layer, normalizedTimeOffset);

        public void Update(float deltaTime) { }

        public void SetBool(string name, bool value)
        {
            bool old = GetBool(name);
            parameters[name] = value;
            if (old == value) return;
            foreach (var t in transitions.ToArray())
                if (t.parameter == name && t.value == value) Play(t.state);
        }

        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetLayerWeight(int layerIndex, float weight) => weights[layerIndex] = weight;

        internal static void DropEvents(Func<Animator, bool> match) => pending.RemoveAll(p => match(p.animator));

        internal static void RunDue()
        {
            foreach (var p in pending.ToArray())
            {
                if (!pending.Contains(p) || Engine.frame < p.frame || Engine.time + Engine.Eps < p.time) continue;
                pending.Remove(p);
                var a = p.animator;
                if (a.destroyed || !a.isActiveAndEnabled) continue;
                a.go.SendMessage(p.method, p.argument, SendMessageOptions.RequireReceiver);
            }
        }
    }
}
