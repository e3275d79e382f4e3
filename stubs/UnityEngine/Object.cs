// Stand-in for the Unity engine's UnityEngine.Object: names, Instantiate (clones a hierarchy),
// deferred Destroy, and the fake null of a destroyed object.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextId;

        [NonSerialized] internal bool m_destroyed;
        [NonSerialized] private int m_instanceId = ++s_nextId;
        [NonSerialized] private string m_name = string.Empty;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            return m_instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override int GetHashCode()
        {
            return m_instanceId;
        }

        public override bool Equals(object other)
        {
            // As Unity's: only what is not an Object differs; a destroyed Object equals null and
            // itself.
            Object o = other as Object;
            if (other != null && ReferenceEquals(o, null))
                return false;
            return this == o;
        }

        internal static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !IsAlive(a);
            bool bNull = !IsAlive(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return IsAlive(o);
        }

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Clone(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, false, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, true, position, rotation);
        }

        public static Object Instantiate(Object original)
        {
            return Clone(original, null, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Clone(original, parent, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            return Clone(original, parent, worldPositionStays, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, null, false, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Clone(original, parent, true, position, rotation);
        }

        private static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!IsAlive(original))
                throw new ArgumentException("The Object you want to instantiate is null.");

            GameObject sourceRoot;
            if (original is GameObject)
                sourceRoot = (GameObject)original;
            else if (original is Component)
                sourceRoot = ((Component)original).gameObject;
            else
                return Cloner.CloneAsset(original);

            GameObject clone = Cloner.CloneHierarchy(sourceRoot, out Dictionary<Object, Object> map);
            clone.name = sourceRoot.name + "(Clone)";
            Transform t = clone.transform;
            if (parent != null)
                t.SetParent(parent, worldPositionStays);
            if (position.HasValue)
                t.position = position.Value;
            if (rotation.HasValue)
                t.rotation = rotation.Value;
            Engine.Activate(clone);
            return original is GameObject ? (Object)clone : map[original];
        }

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj))
                return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsAlive(obj))
                return;
            Engine.DestroyNow(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // allowDestroyingAssets is ignored and the call always goes to DestroyImmediate(obj),
            // unlike Unity, which refuses to destroy an asset unless this flag is true.
            DestroyImmediate(obj);
        }

        [Obsolete("use Object.Destroy instead.")]
        public static void DestroyObject(Object obj)
        {
            Destroy(obj);
        }

        [Obsolete("use Object.Destroy instead.")]
        public static void DestroyObject(Object obj, float t)
        {
            Destroy(obj, t);
        }

        /// <summary>
        /// An empty body in this stub, unlike Unity, which keeps the target alive when a new scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            return (T)Engine.FindObjects(typeof(T), includeInactive).FirstOrDefault();
        }

        public static Object FindObjectOfType(Type type)
        {
            return Engine.FindObjects(type, false).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.FindObjects(typeof(T), false).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return Engine.FindObjects(type, false).ToArray();
        }
    }

    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }
}
