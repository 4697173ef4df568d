// Stand-in for UnityEngine (Unity engine): GameObject, its components and SendMessage. Not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal readonly Transform tr;
        [NonSerialized] internal bool active = true;
        [NonSerialized] internal bool keepOnLoad;
        [NonSerialized] internal bool destroying;

        public GameObject() : this("New Game Object") { }

        // The transform of every object is a RectTransform.
        public GameObject(string name)
        {
            this.name = name;
            tr = new RectTransform();
            tr.go = this;
            components.Add(tr);
            Engine.objects.Add(this);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => active;

        public bool activeInHierarchy
            => !destroyed && active && (tr.parentT is null || tr.parentT.go.activeInHierarchy);

        /// <summary>
        /// Any string is accepted here; Unity throws when a tag that is not defined in its tag list
        /// is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public void SetActive(bool value)
        {
            if (destroyed || active == value) return;
            bool was = activeInHierarchy;
            active = value;
            Engine.ActivationChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (destroyed || type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent(" + type + ") on '" + name + "' is not possible");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type)) return tr;
            var c = Engine.CreateComponent(this, type);
            Reflect.ApplyDefaults(c);
            if (c is MonoBehaviour mb && activeInHierarchy) Engine.Wake(mb);
            return c;
        }

        // First component assignable to T (subclasses and interfaces count).
        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.components)
                if (c is T t) list.Add(t);
            foreach (var child in go.tr.children)
                Collect(child.go, includeInactive, list);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
            => SendMessage(methodName, null, options);

        // Calls the method (private ones too, 0 or 1 parameter) on every MonoBehaviour of the object.
        public void SendMessage(string methodName, object value = null,
            SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            // The object's active state is not checked here, so inactive objects still get the
            // message; Unity sends no messages to inactive objects.
            foreach (var c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed && Reflect.Call(mb, methodName, value, value != null))
                    received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
        }

        // Active objects only. "a/b/c": an active object named a, then Transform.Find("b/c"), which must be active.
        public static GameObject Find(string name)
        {
            int slash = name.IndexOf('/');
            string first = slash < 0 ? name : name.Substring(0, slash);
            foreach (var go in Engine.objects.ToArray())
            {
                if (go.name != first || !go.activeInHierarchy) continue;
                if (slash < 0) return go;
                var t = go.tr.Find(name.Substring(slash + 1));
                if (!(t is null) && t.go.activeInHierarchy) return t.go;
            }
            return null;
        }
    }
}
