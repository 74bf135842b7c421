/*
 * Builds and wires scene objects in code, doing the work a scene editor would. Make creates
 * GameObjects, optionally parented and inactive, and adds components. Set and Get reach inspector
 * fields by name through reflection, walking up the base-class chain, and Set converts values on
 * the way in, so a sequence can fill an array or list field. OnClick attaches button handlers.
 * FillPlaceholders runs over finished object trees: each serialized field that is still null, or
 * holds a destroyed engine object, gets an empty value or a blank engine object parked under one
 * inactive holder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.Host
{
    /// <summary>
    /// What the engine's editor does for a scene: makes objects, sets inspector values, wires
    /// buttons and gives every engine-typed field that the scene leaves empty a blank placeholder.
    /// </summary>
    public static class SceneKit
    {
        /// <summary>
        /// Instance fields of any visibility. Each loop step adds DeclaredOnly, so a private field
        /// declared on a base class is found on that base type, which a lookup on the derived type
        /// alone would not return.
        /// </summary>
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Without a parent the object sits at the scene root. It is deactivated only after
        /// parenting, so a component added to an inactive object waits for activation before its
        /// Awake runs.
        /// </summary>
        public static GameObject Make(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent);
            if (!active)
                go.SetActive(false);
            return go;
        }

        public static T Make<T>(string name, Transform parent = null, bool active = true) where T : Component
        {
            return Make(name, parent, active).AddComponent<T>();
        }

        /// <summary>Sets an inspector field (public or [SerializeField], declared here or on a base class).</summary>
        public static void Set(object target, string field, object value)
        {
            // Walks from the runtime type up to object. The first type that declares the name
            // wins, so when a derived class redeclares a field, that one is set and the base one
            // is left alone.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, Fields | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    info.SetValue(target, Convert(value, info.FieldType));
                    return;
                }
            }
            // Reached only when no type in the chain declares the name. A misspelled field name
            // fails loudly here while the scene is being built, instead of leaving the field
            // unset.
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>
        /// Uses the same lookup as Set. The stored value is cast to T as it stands, with none of
        /// Set's conversion, so T must match the field's actual contents.
        /// </summary>
        public static T Get<T>(object target, string field)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, Fields | BindingFlags.DeclaredOnly);
                if (info != null)
                    return (T)info.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>
        /// Null and already-assignable values pass through unchanged. Any enumerable aimed at an
        /// array or IList field is copied into a new List of the element type, and for arrays into
        /// an array of the same length; new[] { a, b } into a Raycaster[] field becomes a
        /// two-element array. Everything else goes through ChangeType, so an int 3 into a float
        /// field becomes 3f.
        /// </summary>
        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            if (value is IEnumerable items && (type.IsArray || typeof(IList).IsAssignableFrom(type)))
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (var item in items)
                    list.Add(item);
                if (!type.IsArray)
                    return list;
                var array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            return System.Convert.ChangeType(value, type);
        }

        /// <summary>The button's onClick, as the inspector would list the handler.</summary>
        public static Button OnClick(Button button, UnityEngine.Events.UnityAction handler)
        {
            // Adds a runtime listener. Listeners accumulate, so wiring the same handler twice
            // makes one click run it twice. The button is returned for chaining.
            button.onClick.AddListener(handler);
            return button;
        }

        /// <summary>
        /// Gives every serialized engine-typed field of every component below the roots that the
        /// scene left empty a blank placeholder: art, sound and UI parts the scene does not name.
        /// </summary>
        public static void FillPlaceholders(IEnumerable<GameObject> roots)
        {
            // A single inactive holder for all placeholders. The blank objects made for
            // GameObject, Transform and component fields stay out of the active tree, and their
            // components do not wake.
            var holder = Make("Placeholders", null, false);
            // The true argument includes inactive descendants, so popups that were built inactive
            // are filled as well.
            foreach (var root in roots)
                foreach (var component in root.GetComponentsInChildren<Component>(true))
                    FillPlaceholders(component, holder.transform);
        }

        public static void FillPlaceholders(object target, Transform holder)
        {
            // Stops at GameObject's own assembly. Game-defined classes and their base classes are
            // scanned, but the engine's base classes are not.
            for (var type = target.GetType(); type != null && type.Assembly != typeof(GameObject).Assembly; type = type.BaseType)
            {
                foreach (var info in type.GetFields(Fields | BindingFlags.DeclaredOnly))
                {
                    var value = info.GetValue(target);
                    // The pattern binds the value as an engine object first, so the engine's
                    // overloaded != treats a destroyed object as null and replaces it.
                    // Non-serialized fields are skipped whatever they hold.
                    if (!IsSerialized(info) || (value is UnityEngine.Object existing ? existing != null : value != null))
                        continue;
                    // Placeholder returns null for types it does not cover, and those fields stay
                    // empty.
                    var placeholder = Placeholder(info.FieldType, info.Name, holder);
                    if (placeholder != null)
                        info.SetValue(target, placeholder);
                }
            }
        }

        /// <summary>
        /// Matches the engine's serialization rule: an instance field, not [NonSerialized], not
        /// readonly, and either public or marked [SerializeField].
        /// </summary>
        private static bool IsSerialized(FieldInfo info)
        {
            return !info.IsStatic && !info.IsNotSerialized && !info.IsInitOnly
                && (info.IsPublic || info.GetCustomAttribute<SerializeField>() != null);
        }

        /// <summary>
        /// Cases are tried in order and the first match wins. A multi-dimensional array gets null.
        /// GameObject and Transform fields, and concrete components from GameObject's own assembly,
        /// each get a fresh child of the holder named after the field, so no two fields share a
        /// placeholder. Other concrete engine objects with a parameterless constructor are created
        /// and named after the field. ScriptableObjects, abstract and delegate types, and
        /// game-defined components get nothing.
        /// </summary>
        private static object Placeholder(Type type, string name, Transform holder)
        {
            // The engine never leaves a serialized string, array, list or plain class null.
            if (type == typeof(string))
                return string.Empty;
            if (type.IsArray)
                return type.GetArrayRank() == 1 ? Array.CreateInstance(type.GetElementType(), 0) : null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(type);
            if (type.IsClass && type.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(type)
                && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(type);
            if (type == typeof(GameObject))
                return Make(name, holder);
            if (type == typeof(Transform))
                return Make(name, holder).transform;
            if (typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(GameObject).Assembly && !type.IsAbstract)
                return Make(name, holder).AddComponent(type);
            if (typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type)
                && !typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract
                && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var asset = (UnityEngine.Object)Activator.CreateInstance(type);
                // The placeholder carries the field's name, so a blank asset shows which field it
                // fills.
                asset.name = name;
                return asset;
            }
            return null;
        }
    }
}
