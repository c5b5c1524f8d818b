// Stand-in for UnityEngine's Object.Instantiate (Unity engine): clones a GameObject hierarchy,
// copying each component's serialized fields (public or [SerializeField]; every field of engine
// stand-in components) and pointing references into the original hierarchy at their clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial class Object
    {
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);

        static Object Clone(Object original, Transform parent)
        {
            var source = original as GameObject ?? (original as Component)?._gameObject;
            // Any Object that is neither a GameObject nor a Component, such as a ScriptableObject,
            // also throws here, while Unity clones such objects.
            if (!source) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, from.GetType(), map, 0);
            if (parent) root._transform.SetParent(parent, false);
            EngineLoop.Refresh(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var g = new GameObject(source.name, source._transform is RectTransform ? new[] { typeof(RectTransform) } : null);
            g.SetActive(source.activeSelf);
            g.tag = source.tag;
            g.layer = source.layer;
            map[source] = g;
            var st = source._transform;
            var t = g._transform;
            t._localPosition = st._localPosition; t._localRotation = st._localRotation; t._localScale = st._localScale;
            if (st is RectTransform sr) ((RectTransform)t).sizeDelta = sr.sizeDelta;
            map[st] = t;
            foreach (var c in source._components)
            {
                if (c is Transform || c._destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)copy)._enabled = b._enabled;
                g.Attach(copy);
                map[c] = copy;
            }
            foreach (var ch in st._children)
                CloneTree(ch._gameObject, map)._transform.SetParent(t, false);
            return g;
        }

        static readonly Assembly _engine = typeof(Object).Assembly;

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !Serializable(f.FieldType)) continue;
                    bool engineType = t.Assembly == _engine && t.Namespace?.StartsWith("UnityEngine") == true;
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, Copy(f.GetValue(from), map, depth));
                }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly) return false;
            return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>A serialized value for the clone: references into the cloned hierarchy remapped, lists and serializable classes copied.</summary>
        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                // A null field of a [Serializable] class type stays null in the clone, while
                // Unity's serializer gives such a field a new instance.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map, depth), i);
                    return arr;
                case IList list when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(Copy(item, map, depth));
                    return copy;
            }
            var type = value.GetType();
            if (type.IsValueType || depth >= 10) return value;
            var clone = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, clone, type, map, depth + 1);
            return clone;
        }
    }
}
