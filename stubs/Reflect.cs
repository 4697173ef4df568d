// Stand-in for the Unity engine's scripting glue: message calls by name (life cycle, SendMessage),
// the serializer's field rules and Instantiate's copy. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Reflect
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly stubs = typeof(Object).Assembly;
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

        static bool IsEngineBase(Type t)
            => t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
               || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

        // Instance methods of that name with at most one parameter, from the most derived class declaring one.
        internal static MethodInfo[] Methods(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            found = new MethodInfo[0];
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                var ms = t.GetMethods(Declared)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                    .ToArray();
                if (ms.Length > 0) { found = ms; break; }
            }
            methods[(type, name)] = found;
            return found;
        }

        internal static MethodInfo Pick(MethodInfo[] ms, object arg, bool hasArg)
        {
            MethodInfo none = null, one = null;
            foreach (var m in ms)
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) none = none ?? m;
                else if (!hasArg || Convert(arg, ps[0].ParameterType, out _)) one = one ?? m;
            }
            return hasArg ? one ?? none : none ?? one;
        }

        static bool Convert(object arg, Type to, out object result)
        {
            result = arg;
            if (arg == null) { result = to.IsValueType ? Activator.CreateInstance(to) : null; return true; }
            if (to.IsInstanceOfType(arg)) return true;
            if (arg is IConvertible && (to.IsPrimitive || to == typeof(string)))
            {
                try { result = System.Convert.ChangeType(arg, to, CultureInfo.InvariantCulture); return true; }
                catch (Exception) { return false; }
            }
            return false;
        }

        // Invokes m; exceptions thrown by the script are logged, as Unity does, and null is returned.
        internal static object Invoke(Object target, MethodInfo m, object arg)
        {
            var ps = m.GetParameters();
            object a = null;
            if (ps.Length == 1) Convert(arg, ps[0].ParameterType, out a);
            try { return m.Invoke(target, ps.Length == 1 ? new[] { a } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        // Sends a message by name (private methods too). An IEnumerator result on a MonoBehaviour
        // runs as a coroutine. False when the target has no such method.
        internal static bool Call(Object target, string name, object arg = null, bool hasArg = false)
        {
            var m = Pick(Methods(target.GetType(), name), arg, hasArg);
            if (m == null) return false;
            var result = Invoke(target, m, arg);
            if (result is IEnumerator routine && target is MonoBehaviour mb && !mb.destroyed && mb.go.activeInHierarchy)
                mb.StartCoroutine(routine);
            return true;
        }

        internal static object New(Type type)
        {
            try { return Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(type); }
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static bool IsSerializableClass(Type t)
            => t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericTypeDefinition
               && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly
               && (t.Namespace == null || !t.Namespace.StartsWith("System"));

        static bool IsSerializableType(Type t, bool element = false)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return !element && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), true);
            if (IsList(t)) return !element && IsSerializableType(t.GetGenericArguments()[0], true);
            return IsSerializableClass(t);
        }

        // The fields Unity serializes: public (not [NonSerialized]) or [SerializeField], of a serializable
        // type, walking base classes. For the stand-in's own types: every field not [NonSerialized].
        internal static FieldInfo[] Fields(Type type)
        {
            if (fields.TryGetValue(type, out var found)) return found;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Declared))
                {
                    if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (t.Assembly == stubs) { list.Add(f); continue; }
                    if (f.IsInitOnly) continue;
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializableType(f.FieldType))
                        list.Add(f);
                }
            }
            return fields[type] = list.ToArray();
        }

        // The serializer rule: serialized string, array and List<T> fields are never null.
        internal static void ApplyDefaults(object o)
        {
            foreach (var f in Fields(o.GetType()))
            {
                if (f.DeclaringType.Assembly == stubs || f.GetValue(o) != null) continue;
                var ft = f.FieldType;
                if (ft == typeof(string)) f.SetValue(o, "");
                else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                else if (IsList(ft)) f.SetValue(o, Activator.CreateInstance(ft));
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in Fields(from.GetType()))
                f.SetValue(to, CloneValue(f.GetValue(from), map, depth));
        }

        // Objects inside the copied hierarchy are re-pointed at their copies; collections and
        // [Serializable] classes are copied; everything else is kept.
        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map != null && map.TryGetValue(o, out var copy) ? copy : o;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, depth), i);
                return na;
            }
            if (IsList(t))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CloneValue(e, map, depth));
                return nl;
            }
            // Nested [Serializable] objects more than eight levels down are shared with the
            // original rather than copied. Unity's copy never shares such plain objects between
            // original and clone.
            if (depth < 8 && IsSerializableClass(t))
            {
                var n = New(t);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return v;
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent)
        {
            if (original is null || original.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Component c) return CloneTree(c.go, parent)[c];
            if (original is GameObject g) return CloneTree(g, parent)[g];
            var copy = (Object)Reflect.New(original.GetType());
            Reflect.CopyFields(original, copy, null);
            Reflect.ApplyDefaults(copy);
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject)
            {
                Reflect.Call(copy, "Awake");
                Reflect.Call(copy, "OnEnable");
            }
            return copy;
        }

        static Dictionary<Object, Object> CloneTree(GameObject src, Transform parent)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = Build(src, null, map);
            root.name = src.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (!(pair.Key is Component from)) continue;
                Reflect.CopyFields(from, pair.Value, map);
                Reflect.ApplyDefaults(pair.Value);
            }
            if (!(parent is null) && !parent.destroyed) Engine.Attach(root.tr, parent);
            if (root.activeInHierarchy) Engine.Activate(root);
            return map;
        }

        // The copies are made with no callbacks; Activate wakes them once the tree is complete.
        static GameObject Build(GameObject s, Transform parentCopy, Dictionary<Object, Object> map)
        {
            var d = new GameObject(s.name);
            d.active = s.active;
            d.tag = s.tag;
            map[s] = d;
            map[s.tr] = d.tr;
            if (!(parentCopy is null)) Engine.Attach(d.tr, parentCopy);
            foreach (var c in s.components)
                if (!(c is Transform)) map[c] = Engine.CreateComponent(d, c.GetType());
            foreach (var child in s.tr.children) Build(child.go, d.tr, map);
            return d;
        }
    }
}
