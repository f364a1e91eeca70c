// Stand-in for the Unity engine's Instantiate: copies an object with its children and components and
// their serialized field values and the scene's calls of their events; references inside the copied tree point at the
// copies. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Transform TransformOf(Object o) => o is GameObject g ? g.transform : (o as Component)?.transform;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is not GameObject && original is not Component)
            {
                // Objects other than GameObjects and Components get a shallow MemberwiseClone, so
                // their list and other reference-typed fields are shared with the original.
                // Unity's Instantiate of such an asset copies its serialized data instead.
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var source = original is GameObject g ? g : ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = null;
            Player.Load(() =>
            {
                root = CopyTree(source, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component from && pair.Value is Component to) CopyFields(from, to, map);
                root.name = source.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, worldPositionStays);
            });
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.tag = source.tag; copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform sr && copy.transform is RectTransform cr)
            { cr.anchorMin = sr.anchorMin; cr.anchorMax = sr.anchorMax; cr.pivot = sr.pivot; cr.sizeDelta = sr.sizeDelta; }
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                if (c is Behaviour b) ((Behaviour)cc).SetEnabledQuietly(b.enabled);
                map[c] = cc;
                Player.ComponentAdded(cc);
            }
            foreach (var child in source.transform.children.ToList())
            {
                var cc = CopyTree(child.gameObject, map);
                cc.transform.parentValue = copy.transform;
                copy.transform.children.Add(cc.transform);
            }
            if (!source.activeSelf) copy.SetActive(false);
            return copy;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(from.GetType()))
            {
                if (f.GetValue(from) is Events.UnityEventBase calls)
                {
                    foreach (var (target, method, argument) in calls.persistent)
                        ((Events.UnityEventBase)f.GetValue(to)).persistent.Add(((Object)CopyValue(target, map), method, (Object)CopyValue(argument, map)));
                    continue;
                }
                f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                // A null field stays null in the copy. Unity's serializer instead fills a null
                // field of a plain serializable class with a new instance.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var n) ? n : o;
                case string or Delegate: return value;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType:
                    var l = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) l.Add(CopyValue(item, map));
                    return l;
            }
            var type = value.GetType();
            // Any type marked serializable is copied here field by field, private fields too, and
            // Dictionary is one such type. Unity's serializer skips dictionaries, so there the
            // clone keeps its field initializer's value.
            if (type.IsValueType || !type.IsSerializable || value is Events.UnityEventBase) return value;
            var copy = RuntimeHelpers.GetUninitializedObject(type);
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                f.SetValue(copy, CopyValue(f.GetValue(value), map));
            return copy;
        }
    }
}
