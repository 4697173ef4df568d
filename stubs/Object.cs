// Stand-in for UnityEngine (Unity engine): Object, the base of everything the engine owns,
// with Destroy, Instantiate and the Find functions. Not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        [NonSerialized] int id;
        [NonSerialized] string objectName = "";
        [NonSerialized] internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public int GetInstanceID()
        {
            if (id == 0) id = ++nextId;
            return id;
        }

        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

        // Identity (and a destroyed object equals null), so lists and dictionaries never mix objects up.
        public override bool Equals(object other) => other is null ? destroyed : ReferenceEquals(this, other);

        public override int GetHashCode() => GetInstanceID();

        // A destroyed object compares equal to null and is false as a bool, as in Unity.
        static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (IsNull(a) && IsNull(b));

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        // Takes effect at the end of the frame (or t seconds of game time later).
        public static void Destroy(Object obj, float t = 0f) => Engine.ScheduleDestroy(obj, t);


        // Marks the root of the object's hierarchy as kept across Application.LoadLevel.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go is null && target is Component c) go = c.go;
            if (go is null || go.destroyed) return;
            go.transform.root.go.keepOnLoad = true;
        }

        // Prefab convention: hosts keep "prefabs" under an inactive root, so they never wake up.
        // A copy keeps the original's activeSelf; parented under an active parent (or as a root)
        // it is live at once (Awake/OnEnable run during Instantiate, as in Unity).
        public static Object Instantiate(Object original) => Cloner.Clone(original, null);

        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent);

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
            => Cloner.Clone(original, parent);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
            => (T)Cloner.Clone(original, parent);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Cloner.Clone(original, parent);

        // Components on objects active in the hierarchy; subclasses count.
        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in Engine.objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                var c = go.GetComponent(type);
                if (!(c is null)) return c;
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in Engine.objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
            => Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Reflect.New(type);
            Reflect.ApplyDefaults(so);
            Reflect.Call(so, "Awake");
            Reflect.Call(so, "OnEnable");
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
