// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>Instantiate: deep-copies a hierarchy and its components, as the engine copies what it serializes.
    /// Scripts: public and [SerializeField] fields of serializable types. Engine components: all instance fields
    /// except [NonSerialized] ones. References to objects inside the copied hierarchy point to their copies.
    /// The copy goes live and gets Awake/OnEnable (if active).</summary>
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engineAssembly = typeof(Object).Assembly;

        /// <summary>
        /// A null original fails here with a NullReferenceException when CopyTree reads its name,
        /// whereas the engine's Instantiate throws an ArgumentException.
        /// </summary>
        internal static GameObject CloneGameObject(GameObject original, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            GameObject copy = CopyTree(original, null, map, pairs);
            copy.name = original.name + "(Clone)";
            Transform from = original.transform, to = copy.transform;
            to.localPosition = position ?? from.position;
            to.localRotation = rotation ?? from.rotation;
            to.localScale = from.localScale;

            var visited = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            foreach (var (source, target) in pairs) CopyFields(source, target, map, visited);

            Engine.MakeLiveTree(copy);
            Engine.Activate(copy);
            return copy;
        }

        internal static Component CloneComponent(Component original, Vector3? position, Quaternion? rotation)
        {
            GameObject copy = CloneGameObject(original.gameObject, position, rotation);
            return copy.components[original.gameObject.components.IndexOf(original)];
        }

        static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject copy = GameObject.CreateDetached(original.name);
            map[original] = copy;
            copy.layer = original.layer;
            copy.tag = original.tag;
            if (!original.activeSelf) copy.SetActive(false);
            Transform t = copy.transform;
            t.SetParentRaw(parent);
            t.localPosition = original.transform.localPosition;
            t.localRotation = original.transform.localRotation;
            t.localScale = original.transform.localScale;
            map[original.transform] = t;
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                Component cc = copy.AddComponentInternal(c.GetType());
                map[c] = cc;
                pairs.Add((c, cc));
            }
            foreach (Transform child in original.transform) CopyTree(child.gameObject, t, map, pairs);
            return copy;
        }

        static void CopyFields(Component source, Component target, Dictionary<Object, Object> map, Dictionary<object, object> visited)
        {
            if (source is Behaviour b) ((Behaviour)target).enabled = b.enabled;
            bool engine = source.GetType().Assembly == engineAssembly;
            Type stop = engine ? typeof(Component) : typeof(MonoBehaviour);
            for (Type t = source.GetType(); t != null && t != stop && t != typeof(Behaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType))) continue;
                    f.SetValue(target, Copy(f.GetValue(source), map, visited));
                }
        }

        /// <summary>Types the engine stores in a script's field.</summary>
        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // An array or List whose element type is itself an array or List passes this test, and
            // its field is copied, whereas the engine does not serialize such nested collections
            // and leaves that field out of the copy.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.Assembly == typeof(object).Assembly) return false;
            return (t.IsValueType && t.Assembly == engineAssembly) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static readonly Dictionary<Type, bool> plain = new Dictionary<Type, bool>();

        /// <summary>A struct without references in it (Vector3, Color, ...): copying the value is enough.</summary>
        static bool Plain(Type t)
        {
            if (!t.IsValueType) return false;
            if (plain.TryGetValue(t, out bool result)) return result;
            result = true;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!(f.FieldType.IsPrimitive || f.FieldType.IsEnum || Plain(f.FieldType))) result = false;
            plain[t] = result;
            return result;
        }

        /// <summary>A deep copy of a field value; engine objects are shared unless they are inside the copied hierarchy.</summary>
        static object Copy(object value, Dictionary<Object, Object> map, Dictionary<object, object> visited)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate || value is MemberInfo || Plain(t)) return value;
            if (visited.TryGetValue(value, out object done)) return done;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                visited[value] = copy;
                if (array.Rank == 1)
                    for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map, visited), i);
                return copy;
            }
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
            {
                var copy = Activator.CreateInstance(t);
                visited[value] = copy;
                if (value is IDictionary dictionary)
                    foreach (DictionaryEntry e in dictionary) ((IDictionary)copy).Add(Copy(e.Key, map, visited), Copy(e.Value, map, visited));
                else
                    foreach (object item in (IList)value) ((IList)copy).Add(Copy(item, map, visited));
                return copy;
            }
            if (t.Assembly == typeof(object).Assembly) return value;
            object clone = RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType) visited[value] = clone;
            // Every instance field of a nested object is copied here, including private, readonly
            // and [NonSerialized] ones, and a Dictionary inside it is deep-copied too, whereas the
            // engine copies only the fields it serializes.
            for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(Fields))
                    f.SetValue(clone, Copy(f.GetValue(value), map, visited));
            return clone;
        }
    }
}
