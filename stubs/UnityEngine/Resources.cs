// Stand-in for the Unity engine's Resources (not the engine): Load reads Resources/<path>.json (a ScriptableObject named by "$type") or <path>.txt (a TextAsset) beside the program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        private static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path) => Load(path, typeof(Object));

        // The same path answers the same object, as in Unity (until Engine.Reset).
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!cache.TryGetValue(path, out Object asset) || Object.IsNull(asset))
            {
                asset = Read(path);
                if (asset == null)
                {
                    return null;
                }
                cache[path] = asset;
            }
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        internal static void Reset()
        {
            cache.Clear();
        }

        private static Object Read(string path)
        {
            string file = Path.Combine(Folder, path);
            string name = Path.GetFileName(path);
            if (File.Exists(file + ".json"))
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file + ".json"),
                    new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
                {
                    // The root of a .json file is always read as a ScriptableObject, so Load here
                    // gives a ScriptableObject, a TextAsset from a .txt, or null. Unity's
                    // Resources.Load also returns prefabs as GameObjects, textures and sounds.
                    var asset = (Object)FromJson(doc.RootElement, typeof(ScriptableObject), path);
                    if (asset != null)
                    {
                        asset.name = name;
                    }
                    return asset;
                }
            }
            if (File.Exists(file + ".txt"))
            {
                return new TextAsset(File.ReadAllText(file + ".txt")) { name = name };
            }
            return null;
        }

        private static Type FindType(string fullName)
        {
            if (types.TryGetValue(fullName, out Type found))
            {
                return found;
            }
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                found = a.GetType(fullName);
                if (found != null)
                {
                    break;
                }
            }
            types[fullName] = found;
            return found;
        }

        // A JSON value as a value of the given type (see the team spec for the form).
        private static object FromJson(JsonElement e, Type type, string where)
        {
            if (e.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                return FromJson(e, underlying, where);
            }
            if (type == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            }
            if (type == typeof(bool))
            {
                return e.ValueKind == JsonValueKind.String ? bool.Parse(e.GetString()) : e.GetBoolean();
            }
            if (type.IsEnum)
            {
                return e.ValueKind == JsonValueKind.String
                    ? Enum.Parse(type, e.GetString(), true)
                    : Enum.ToObject(type, e.GetInt64());
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return Convert.ChangeType(e.ValueKind == JsonValueKind.String ? (object)e.GetString() : e.GetDouble(), type,
                    System.Globalization.CultureInfo.InvariantCulture);
            }
            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                var items = new List<object>();
                foreach (JsonElement item in e.EnumerateArray())
                {
                    items.Add(FromJson(item, elementType, where));
                }
                Array array = Array.CreateInstance(elementType, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in e.EnumerateArray())
                {
                    list.Add(FromJson(item, type.GetGenericArguments()[0], where));
                }
                return list;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) && e.ValueKind == JsonValueKind.Object)
            {
                Type actual = type;
                if (e.TryGetProperty("$type", out JsonElement typeName))
                {
                    actual = FindType(typeName.GetString());
                    if (actual == null || !type.IsAssignableFrom(actual))
                    {
                        Debug.LogError("Resources: unknown type '" + typeName.GetString() + "' in " + where);
                        return null;
                    }
                }
                var so = (ScriptableObject)Activator.CreateInstance(actual, true);
                if (e.TryGetProperty("name", out JsonElement soName) && soName.ValueKind == JsonValueKind.String)
                {
                    so.name = soName.GetString();
                }
                Fill(so, e, actual, where);
                ScriptableObject.SendCreated(so);
                return so;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                // Art, sound and the like: a blank placeholder carrying the name.
                if (e.ValueKind != JsonValueKind.String || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type.IsAbstract)
                {
                    return null;
                }
                // A field typed as the base Object gets a Sprite holding only the name here. Unity
                // would give the referenced asset in its real type.
                Type placeholder = type == typeof(Object) ? typeof(Sprite) : type;
                var o = (Object)Activator.CreateInstance(placeholder, true);
                o.name = e.GetString();
                return o;
            }
            if (e.ValueKind == JsonValueKind.Object)
            {
                // A [Serializable] class or struct (Vector3, Color, ...): fields by name.
                object instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : type.IsValueType ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
                Fill(instance, e, type, where);
                return instance;
            }
            Debug.LogWarning("Resources: cannot read " + e.ValueKind + " as " + type.Name + " in " + where);
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        // Fields by name: public and [SerializeField] private, inherited ones too.
        private static void Fill(object target, JsonElement e, Type type, string where)
        {
            foreach (JsonProperty property in e.EnumerateObject())
            {
                if (property.Name == "$type" || (property.Name == "name" && target is Object))
                {
                    continue;
                }
                FieldInfo field = FindField(type, property.Name);
                if (field == null)
                {
                    continue;
                }
                try
                {
                    field.SetValue(target, FromJson(property.Value, field.FieldType, where + "." + property.Name));
                }
                catch (Exception ex) when (!(ex is OutOfMemoryException))
                {
                    Debug.LogError("Resources: cannot read " + where + "." + property.Name + ": " + ex.Message);
                }
            }
        }

        private static FieldInfo FindField(Type type, string name)
        {
            FieldInfo loose = null;
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null))
                    {
                        continue;
                    }
                    if (f.Name == name)
                    {
                        return f;
                    }
                    // A field whose name differs only in letter case still receives the value when
                    // no exact match exists. For example, a key "Speed" fills a field named speed.
                    // Unity's serializer matches field names exactly.
                    if (loose == null && string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        loose = f;
                    }
                }
            }
            return loose;
        }
    }
}
