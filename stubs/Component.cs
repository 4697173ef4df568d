// Stand-in for UnityEngine (Unity engine): Component, Behaviour and MonoBehaviour
// (coroutines, Invoke). Not the real engine.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?.tr;

        // A component's name is its GameObject's name.
        public override string name
        {
            get { return go is null ? base.name : go.name; }
            set { if (go is null) base.name = value; else go.name = value; }
        }

        public string tag { get => go.tag; set => go.tag = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value = null,
            SendMessageOptions options = SendMessageOptions.RequireReceiver)
            => go.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;

        // Toggling sends OnEnable/OnDisable to a MonoBehaviour whose object is active.
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => enabledFlag && !(go is null) && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, onEnabled;

        // Runs to the first yield at once. On an object inactive in the hierarchy: an error, no coroutine.
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Reflect.Pick(Reflect.Methods(GetType(), methodName), value, value != null);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (destroyed || !go.activeInHierarchy)
            {
                Coroutines.Start(this, null, methodName);
                return null;
            }
            var routine = (IEnumerator)Reflect.Invoke(this, m, value);
            return routine == null ? null : Coroutines.Start(this, routine, methodName);
        }

        bool Mine(Coroutine c) => ReferenceEquals(c.owner, this);
        public void StopCoroutine(IEnumerator routine) => Coroutines.StopWhere(c => Mine(c) && c.root == routine);
        public void StopCoroutine(string methodName) => Coroutines.StopWhere(c => Mine(c) && c.methodName == methodName);
        public void StopCoroutine(Coroutine routine) => Coroutines.StopWhere(c => Mine(c) && c == routine);

        // Invokes fire even while the object is inactive, but not after it is destroyed.
        public void Invoke(string methodName, float time) => Invokes.Add(this, methodName, time);
        public void CancelInvoke() => Invokes.Cancel(this, null);
        public void CancelInvoke(string methodName) => Invokes.Cancel(this, methodName);
    }
}
