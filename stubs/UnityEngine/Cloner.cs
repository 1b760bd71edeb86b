// Engine stand-in: Instantiate's copy. A GameObject is copied with its children and its components' serialized
// fields; references into the copied tree point into the copy, other references stay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is GameObject || original is Component)
            {
                GameObject source = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
                Dictionary<Object, Object> map = new Dictionary<Object, Object>();
                GameObject copy = CopyTree(source, map);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> kv in new List<KeyValuePair<Object, Object>>(map))
                    if (kv.Key is Component && !(kv.Key is Transform))
                        CopyFields(kv.Key, kv.Value, map);
                PlayerLoop.Register(copy);
                RegisterChildren(copy);
                if (parent != null)
                    copy.transform.SetParentQuiet(parent, worldPositionStays);
                if (copy.activeInHierarchy)
                    PlayerLoop.ActiveChanged(copy, true);
                return original is GameObject ? copy : map[original];
            }
            Object clone = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, clone, new Dictionary<Object, Object>());
            clone.name = original.name + "(Clone)";
            return clone;
        }

        static void RegisterChildren(GameObject go)
        {
            foreach (Transform child in go.transform.Children)
            {
                PlayerLoop.Register(child.gameObject);
                RegisterChildren(child.gameObject);
            }
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, !(source.transform is RectTransform), false);
            copy.SetActiveQuiet(source.activeSelf);
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            CopyFields(source.transform, copy.transform, map);
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.Attach(copy);
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.Children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParentQuiet(copy.transform);
            }
            return copy;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Serialization.Fields(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map));
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
        {
            // A null field stays null in the copy; Unity's serialized copy instead gives an empty
            // string, list or array, or a new instance of a serializable class.
            if (value == null)
                return null;
            Object obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type element = Serialization.ElementType(type);
            if (element != null)
            {
                IList source = (IList)value;
                IList copy = type.IsArray ? (IList)Array.CreateInstance(element, source.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < source.Count; i++)
                {
                    object v = CopyValue(source[i], element, map);
                    if (type.IsArray)
                        copy[i] = v;
                    else
                        copy.Add(v);
                }
                return copy;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
                return value;
            // An event field becomes a new, empty event here, unlike Unity's Instantiate, which
            // copies the persistent listeners set in serialized data.
            if (typeof(Events.UnityEventBase).IsAssignableFrom(t))
                return Activator.CreateInstance(t, true);
            object clone = t.IsValueType ? value : Serialization.New(t);
            CopyFields(value, clone, map);
            return clone;
        }
    }
}
