// Stand-in for UnityEngine.JsonUtility (engine stand-in): reads public and [SerializeField] fields by Unity's rules.
// A reference to an asset written as {"name": "..."} reads as a blank placeholder asset of that name; other object
// references are left as they are.
using System;
using System.Collections;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'.");
            object target = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
                ReadFields(doc.RootElement, objectToOverwrite);
        }

        static object ReadFields(JsonElement e, object target)
        {
            foreach (FieldInfo f in Serialization.Fields(target.GetType()))
            {
                JsonElement v;
                if (e.TryGetProperty(f.Name, out v))
                    f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
            }
            ISerializationCallbackReceiver receiver = target as ISerializationCallbackReceiver;
            if (receiver != null)
                receiver.OnAfterDeserialize();
            return target;
        }

        static object Read(JsonElement e, Type type, object current)
        {
            Type element = Serialization.ElementType(type);
            if (element != null)
            {
                if (e.ValueKind != JsonValueKind.Array)
                    return current;
                IList list = type.IsArray ? (IList)Array.CreateInstance(element, e.GetArrayLength()) : (IList)Activator.CreateInstance(type);
                int i = 0;
                foreach (JsonElement item in e.EnumerateArray())
                {
                    // Each item goes back through Read with the element type, so an element that
                    // is itself an array or list is filled as well; Unity's serializer skips
                    // fields of nested arrays or lists.
                    object v = Read(item, element, null);
                    if (type.IsArray)
                        list[i++] = v;
                    else
                        list.Add(v);
                }
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                JsonElement n;
                if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty("name", out n) && !typeof(Component).IsAssignableFrom(type)
                    && !typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(GameObject) && !type.IsAbstract)
                {
                    Object asset = (Object)Activator.CreateInstance(type, true);
                    asset.name = n.GetString();
                    return asset;
                }
                return current;
            }
            if (e.ValueKind == JsonValueKind.Null)
                return current;
            if (type == typeof(string))
                return e.GetString();
            if (type == typeof(bool))
                return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetInt32() != 0);
            if (type.IsEnum)
                return Enum.ToObject(type, e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString()) : e.GetInt64());
            if (type.IsPrimitive)
                return Convert.ChangeType(e.GetDouble(), type);
            return ReadFields(e, current ?? Serialization.New(type));
        }
    }
}
