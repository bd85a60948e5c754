// Stand-in for Unity's serializer as far as scenes and prefabs need it: empty values for new components, Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serializer
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity would serialize: public or [SerializeField], not static, readonly, const or [NonSerialized].</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] result;
            if (cache.TryGetValue(type, out result)) return result;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
                }
            return cache[type] = list.ToArray();
        }

        static bool IsPlainSerializable(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
                && (t.IsDefined(typeof(SerializableAttribute), false) || typeof(UnityEventBase).IsAssignableFrom(t))
                && !typeof(Delegate).IsAssignableFrom(t) && !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() != typeof(List<>) && typeof(IEnumerable).IsAssignableFrom(t));
        }

        static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        /// <summary>Gives null serialized strings, arrays, lists, UnityEvents and [Serializable] classes empty values.</summary>
        internal static void FillEmpty(object target) { FillEmpty(target, 0); }

        static void FillEmpty(object target, int depth)
        {
            // Objects eight levels below the component are still created by the branch below, but
            // their own fields stay null because filling stops here; Unity's serializer goes down
            // to a depth limit of 10.
            if (depth > 7) return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                Type t = f.FieldType;
                object v = f.GetValue(target);
                if (v == null)
                {
                    if (t == typeof(string)) f.SetValue(target, "");
                    else if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, New(t));
                    else if (IsPlainSerializable(t))
                    {
                        object inner = New(t);
                        FillEmpty(inner, depth + 1);
                        f.SetValue(target, inner);
                    }
                }
                else if (t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.Namespace != "UnityEngine" && t.IsDefined(typeof(SerializableAttribute), false))
                {
                    FillEmpty(v, depth + 1);
                    f.SetValue(target, v);
                }
                // A plain class made by a field initializer is deserialized into as well: its own fields get empty values.
                else if (IsPlainSerializable(t) && !typeof(UnityEventBase).IsAssignableFrom(t))
                {
                    FillEmpty(v, depth + 1);
                }
            }
        }

        /// <summary>Copies the serialized fields of from into to, remapping references through map.</summary>
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, CloneValue(f.GetValue(from), map, 0));
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = v.GetType();
            // Past depth 10 the value is returned as it is, so deeper objects are shared by
            // original and clone, whereas Unity's serializer stops at its depth limit and does not
            // copy them.
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 10) return v;
            if (v is Delegate d) return Remap(d, map);
            if (t.IsArray)
            {
                var a = (Array)v;
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)New(t);
                foreach (object item in (IList)v) list.Add(CloneValue(item, map, depth + 1));
                return list;
            }
            if (t.IsValueType)
            {
                if (t.Namespace == "UnityEngine") return v;
                object boxed = RuntimeHelpers.GetUninitializedObject(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(boxed, CloneValue(f.GetValue(v), map, depth + 1));
                return boxed;
            }
            // Every instance field of the event type and its bases is copied here, not only the
            // serialized ones, so listeners kept in those fields are carried into the clone with
            // their targets remapped; Unity's Instantiate keeps only a UnityEvent's persistent
            // listeners.
            if (typeof(UnityEventBase).IsAssignableFrom(t))
            {
                object copy = New(t);
                for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                    foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(copy, CloneValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            if (IsPlainSerializable(t))
            {
                object copy = New(t);
                CopyFields(v, copy, map);
                return copy;
            }
            return v;
        }

        static Delegate Remap(Delegate d, Dictionary<Object, Object> map)
        {
            Delegate result = null;
            foreach (Delegate part in d.GetInvocationList())
            {
                Object mapped;
                Delegate one = part;
                if (part.Target is Object target && map.TryGetValue(target, out mapped))
                    one = Delegate.CreateDelegate(part.GetType(), mapped, part.Method);
                result = Delegate.Combine(result, one);
            }
            return result;
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                Serializer.CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject root = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject result = null;
            EngineLoop.Build(() =>
            {
                result = CopyTree(root, null, map);
                result.name = root.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c && !(c is Transform)) Serializer.CopyFields(c, pair.Value, map);
                Transform t = result.transform;
                if (parent != null) t.SetParent(parent, worldPositionStays);
                if (position.HasValue) t.position = position.Value;
                if (rotation.HasValue) t.rotation = rotation.Value;
            });
            return original is GameObject ? (Object)result : map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true);
            go.layer = src.layer;
            go.tag = src.tag;
            go.SetActiveRaw(src.activeSelf);
            map[src] = go;
            foreach (Component c in src.components)
            {
                if (c.destroyed) continue;
                Component copy = go.AddComponentInternal(c.GetType());
                map[c] = copy;
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledRaw(b.enabled);
                if (c is Transform tc)
                {
                    var tr = (Transform)copy;
                    Serializer.CopyFields(tc, tr, map);
                    tr.SetParentRaw(parent);
                }
                EngineLoop.Added(copy);
            }
            foreach (Transform child in src.transform.children.ToList()) CopyTree(child.gameObject, go.transform, map);
            return go;
        }
    }
}
