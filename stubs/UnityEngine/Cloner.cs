// Stand-in for the Unity engine's Instantiate copying (not the engine): copies a GameObject hierarchy and its serialized fields, pointing inside references at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Assembly StandIn = typeof(Object).Assembly;
        private const int MaxDepth = 10;

        internal static Object Clone(Object original, Transform parent, bool worldStays, bool placed, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (!(original is GameObject) && !(original is Component))
            {
                return CloneAsset(original);
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            Engine.BeginSilent();
            try
            {
                copy = CopyHierarchy(source, map);
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                {
                    if (pair.Key is Component from)
                    {
                        CopyFields(from, pair.Value, from.GetType(), map, 0);
                    }
                }
                copy.name = source.name + "(Clone)";
                Transform t = copy.transform;
                Vector3 sourceWorld = source.transform.position;
                if (parent != null)
                {
                    t.SetParent(parent, false);
                }
                if (placed)
                {
                    t.position = position;
                    t.rotation = rotation;
                }
                else if (parent == null || worldStays)
                {
                    // Only the position is restored in world space here; Unity's Instantiate also
                    // keeps the source's world rotation and scale in this case.
                    t.position = sourceWorld;
                }
            }
            finally
            {
                Engine.EndSilent();
            }
            Engine.SyncTree(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        // A ScriptableObject or other asset: a field-by-field copy with a new identity.
        private static Object CloneAsset(Object original)
        {
            Object copy = original.ShallowCopy();
            copy.instanceId = Engine.NextId();
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
            CopyFields(original, copy, original.GetType(), map, 0);
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject so)
            {
                ScriptableObject.SendCreated(so);
            }
            return copy;
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name);
            if (source.transform is RectTransform)
            {
                copy.AddComponentRaw(typeof(RectTransform));
            }
            copy.activeSelfFlag = source.activeSelfFlag;
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    map[c] = copy.AddComponentRaw(c.GetType());
                }
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.destroyed)
                {
                    continue;
                }
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.m_Parent = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        // Game types: serialized fields. Stand-in types: their state fields (not [NonSerialized]).
        private static void CopyFields(object from, object to, Type type, Dictionary<object, object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                bool standIn = t.Assembly == StandIn;
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsNotSerialized || (!standIn && !IsSerialized(f)))
                    {
                        continue;
                    }
                    f.SetValue(to, CopyValue(f.GetValue(from), map, depth, standIn));
                }
            }
        }

        // Unity serializes public or [SerializeField] fields of serializable types.
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized)
            {
                return false;
            }
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
            {
                return false;
            }
            return IsSerializableType(f.FieldType, true);
        }

        private static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
            }
            if (t.IsValueType && t.Assembly == StandIn)
            {
                return true;
            }
            return !t.IsAbstract && !t.IsInterface && !t.IsGenericType && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t)
                && !typeof(IDictionary).IsAssignableFrom(t);
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth, bool standIn)
        {
            if (value == null)
            {
                return null;
            }
            Type vt = value.GetType();
            if (value is Object uo)
            {
                return map.TryGetValue(uo, out object mapped) ? mapped : uo;
            }
            if (vt.IsPrimitive || vt.IsEnum || value is string || value is Delegate)
            {
                return value;
            }
            if (value is UnityEventBase ev)
            {
                return ev.CloneFor(map);
            }
            if (vt.IsArray)
            {
                var source = (Array)value;
                Array array = Array.CreateInstance(vt.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    array.SetValue(CopyValue(source.GetValue(i), map, depth + 1, standIn), i);
                }
                return array;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map, depth + 1, standIn));
                }
                return list;
            }
            if (vt.IsValueType && vt.Assembly == StandIn)
            {
                return value;
            }
            if (standIn && value is IDictionary dict && vt.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IDictionary)Activator.CreateInstance(vt);
                foreach (DictionaryEntry e in dict)
                {
                    copy[e.Key] = CopyValue(e.Value, map, depth + 1, standIn);
                }
                return copy;
            }
            // Copies by the value's runtime type, so a derived instance in a base-typed field
            // keeps its derived type; Unity's serializer, without SerializeReference, copies by
            // the field's declared type.
            if (vt.IsSerializable && !vt.IsGenericType && depth < MaxDepth && !(value is IEnumerable))
            {
                // A [Serializable] plain class or struct: a new instance, field by field.
                object copy = vt.IsValueType || vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                    ? (vt.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(vt))
                    : Activator.CreateInstance(vt, true);
                CopyFields(value, copy, vt, map, depth + 1);
                return copy;
            }
            return value;
        }
    }
}
