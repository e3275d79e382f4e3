// Stand-in for the Unity engine's Instantiate copy: clones a GameObject hierarchy with its
// components and copies the fields Unity serializes; references into the cloned hierarchy point at
// the clones, other references stay.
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
        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        public static GameObject CloneHierarchy(GameObject source, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(source, null, map, pairs);
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                (pair.Key as ISerializationCallbackReceiver)?.OnBeforeSerialize();
                CopyFields(pair.Key, pair.Value, map);
                (pair.Value as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            }
            return root;
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject clone = new GameObject(true);
            clone.name = source.name;
            clone.layer = source.layer;
            clone.tag = source.tag;
            clone.m_activeSelf = source.m_activeSelf;
            map[source] = clone;
            foreach (Component c in source.m_components)
            {
                if (c.m_destroyed)
                    continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_gameObject = clone;
                Behaviour b = copy as Behaviour;
                if (b != null)
                    b.EnabledField = ((Behaviour)c).EnabledField;
                clone.m_components.Add(copy);
                map[c] = copy;
                if (copy is Transform)
                    clone.SetTransform((Transform)copy);
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            Transform t = clone.transform;
            Transform st = source.transform;
            t.m_localPosition = st.m_localPosition;
            t.m_localRotation = st.m_localRotation;
            t.m_localScale = st.m_localScale;
            t.m_parent = parent;
            if (parent != null)
                parent.m_children.Add(t);
            Engine.Register(clone);
            foreach (Transform child in st.m_children)
                CloneTree(child.gameObject, t, map, pairs);
            return clone;
        }

        public static Object CloneAsset(Object original)
        {
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        /// <summary>
        /// The fields Unity would serialize: public or [SerializeField], not [NonSerialized]; all
        /// fields of the stand-ins' own types but those marked [NonSerialized].
        /// </summary>
        private static FieldInfo[] SerializedFields(Type type)
        {
            if (s_fields.TryGetValue(type, out FieldInfo[] cached))
                return cached;
            List<FieldInfo> result = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                bool standIn = t.Assembly == typeof(Cloner).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly && !standIn)
                        continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType))
                        continue;
                    if (!standIn && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                        continue;
                    if (!standIn && !IsSerializableType(f.FieldType))
                        continue;
                    result.Add(f);
                }
            }
            FieldInfo[] array = result.ToArray();
            s_fields[type] = array;
            return array;
        }

        private static bool IsSerializableType(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
                return true;
            if (typeof(Object).IsAssignableFrom(type))
                return true;
            // Arrays and Lists whose elements are themselves arrays or Lists pass this check,
            // while Unity does not serialize such nested collections.
            if (type.IsArray)
                return type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializableType(type.GetGenericArguments()[0]);
            if (type.IsGenericType)
                return false;
            if (type.Assembly == typeof(Cloner).Assembly)
                return true;
            if (type.IsAbstract || type.IsInterface)
                return false;
            return type.IsSerializable || type.GetCustomAttribute<SerializableAttribute>() != null;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the copy, while Unity serialization fills a null field of
            // a serializable plain class with a new instance.
            if (value == null)
                return null;
            Object unityObject = value as Object;
            if (unityObject != null)
                return map.TryGetValue(unityObject, out Object mapped) ? mapped : unityObject;
            Type type = value.GetType();
            // Past ten levels the original object is shared with the copy rather than copied,
            // while Unity stops serializing past its depth limit of ten.
            if (type.IsValueType || value is string || depth > 10)
                return value;
            if (value is Array)
            {
                Array array = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                    list.Add(CopyValue(item, map, depth + 1));
                return list;
            }
            if (value is Delegate)
                return null;
            if (value is IDictionary)
            {
                IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in (IDictionary)value)
                    dictionary[CopyValue(entry.Key, map, depth + 1)] = CopyValue(entry.Value, map, depth + 1);
                return dictionary;
            }
            object clone;
            try
            {
                clone = Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                clone = RuntimeHelpers.GetUninitializedObject(type);
            }
            CopyFields(value, clone, map);
            return clone;
        }
    }
}
