// Stand-in for the Unity engine's player loop: the scene's objects, the messages it sends to
// scripts (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), coroutines, Invoke,
// end-of-frame destruction, the 2D physics' trigger messages. The host calls Frame once per frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives the registered objects one Frame at a time and sends script messages by reflection in
    /// a fixed order. The order is Start, 2D trigger messages, Update, due Invokes and coroutines,
    /// LateUpdate, LateFrame, OnGUI, end-of-frame coroutines, then pending destroys. Objects are
    /// torn down in two passes, OnDisable for the whole tree before any OnDestroy. Awake and
    /// OnEnable are sent only from Activate, so a change of activity reaches scripts only when
    /// Activate is called.
    /// </summary>
    public static class Engine
    {
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        private static Dictionary<long, KeyValuePair<Collider2D, Collider2D>> s_triggerContacts = new Dictionary<long, KeyValuePair<Collider2D, Collider2D>>();
        internal static readonly List<Collider2D> s_colliders2D = new List<Collider2D>();

        /// <summary>
        /// Raised once per frame after LateUpdate: DOTween's stand-in moves its tweens here.
        /// </summary>
        internal static event Action LateFrame;

        /// <summary>
        /// Makes a prefab asset: it and what is put under it get no messages and are not part of
        /// the scene until they are instantiated.
        /// </summary>
        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.m_isAsset = true;
            return go;
        }

        /// <summary>
        /// Runs one frame of deltaTime real seconds.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();

            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (!mb.m_started && mb.m_enableCalled)
                {
                    mb.m_started = true;
                    object result = Call(mb, "Start", null);
                    if (result is IEnumerator)
                        mb.StartCoroutine((IEnumerator)result);
                }
            }

            // No FixedUpdate is ever sent and there is no fixed time step; the trigger check runs
            // once per Frame, before Update.
            TriggerContacts();

            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.m_started && mb.isActiveAndEnabled)
                    Call(mb, "Update", null);
            }

            RunInvokes();
            RunCoroutines(false);

            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.m_started && mb.isActiveAndEnabled)
                    Call(mb, "LateUpdate", null);
            }

            LateFrame?.Invoke();
            // OnGUI is sent once per frame, whereas Unity sends it once per GUI event, usually
            // several times a frame.
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.m_started && mb.isActiveAndEnabled)
                    Call(mb, "OnGUI", null);
            }
            RunCoroutines(true);
            RunDestroys();
            Input.EndFrame();
        }

        /// <summary>
        /// Forgets the whole scene and every engine state, as at the start of the program.
        /// </summary>
        public static void Reset()
        {
            // No OnDisable or OnDestroy is sent: objects are only marked destroyed, unlike in a
            // Unity scene unload.
            foreach (GameObject go in s_objects.ToList())
            {
                go.m_destroyed = true;
                // Its components are gone with it (a singleton's cached instance too).
                foreach (Component c in go.m_components)
                    c.m_destroyed = true;
            }
            s_objects.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_pendingDestroy.Clear();
            s_triggerContacts.Clear();
            s_colliders2D.Clear();
            Time.ResetClock();
            Input.ResetState();
            Application.ResetState();
            Screen.ResetState();
            PlayerPrefs.Reload();
            Resources.ResetState();
            ResetHook?.Invoke();
        }

        internal static event Action ResetHook;

        // ---- Objects ----

        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            return s_objects.Where(g => !g.m_destroyed && !g.IsAsset).ToList();
        }

        internal static IEnumerable<GameObject> Roots()
        {
            return AllGameObjects().Where(g => g.transform.parent == null);
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go.m_components.ToList())
                {
                    if (!c.m_destroyed && type.IsInstanceOfType(c))
                        yield return c;
                }
            }
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> result = new List<MonoBehaviour>();
            foreach (GameObject go in s_objects.ToList())
            {
                // Objects without scripts (most of the scene) are passed over before the
                // hierarchy walk.
                if (go.m_destroyed || !go.m_components.Exists(c => c is MonoBehaviour) || !go.activeInHierarchy)
                    continue;
                foreach (Component c in go.m_components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.m_destroyed && mb.enabled)
                        result.Add(mb);
                }
            }
            return result;
        }

        internal static void Reparented(GameObject go)
        {
            Activate(go);
        }

        /// <summary>
        /// Sends Awake, OnEnable and OnDisable to what the hierarchy under root (or the one
        /// component) has just become.
        /// </summary>
        internal static void Activate(GameObject root, Component only = null)
        {
            if (root.m_destroyed)
                return;
            List<GameObject> tree = GameObject.EnumerateTree(root, true).ToList();
            foreach (GameObject go in tree)
            {
                bool active = go.activeInHierarchy;
                foreach (Component c in go.m_components.ToList())
                {
                    if (only != null && !ReferenceEquals(c, only))
                        continue;
                    if (c.m_destroyed || c is Transform)
                        continue;
                    if (active && go.activeInHierarchy && !c.m_destroyed)
                    {
                        if (!c.m_awoken)
                        {
                            c.m_awoken = true;
                            if (c is MonoBehaviour)
                                Call(c, "Awake", null);
                        }
                        Behaviour b = c as Behaviour;
                        bool enabled = b == null || b.EnabledField;
                        if (enabled && !c.m_enableCalled && go.activeInHierarchy && !c.m_destroyed)
                        {
                            c.m_enableCalled = true;
                            if (c is MonoBehaviour || c is Animator)
                                Call(c, "OnEnable", null);
                        }
                        else if (!enabled && c.m_enableCalled)
                        {
                            c.m_enableCalled = false;
                            if (c is MonoBehaviour)
                                Call(c, "OnDisable", null);
                        }
                    }
                    else if (c.m_enableCalled)
                    {
                        c.m_enableCalled = false;
                        if (c is MonoBehaviour)
                        {
                            s_coroutines.RemoveAll(r => ReferenceEquals(r.m_owner, c));
                            Call(c, "OnDisable", null);
                        }
                    }
                }
            }
        }

        // ---- Messages ----

        private static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            if (s_methods.TryGetValue(key, out MethodInfo cached))
                return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
            }
            s_methods[key] = found;
            return found;
        }

        internal static bool HasMethod(object target, string name)
        {
            return FindMethod(target.GetType(), name, 0) != null;
        }

        /// <summary>
        /// Calls the script method of that name, the way Unity sends a message; an exception in
        /// it is logged and the frame goes on, as in Unity.
        /// </summary>
        public static object Call(object target, string name, object[] args)
        {
            int count = args == null ? 0 : args.Length;
            MethodInfo method = FindMethod(target.GetType(), name, count);
            if (method == null)
                return null;
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                if (RethrowExceptions)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                return null;
            }
        }

        /// <summary>
        /// When set, an exception in a script is thrown on to the host instead of being logged
        /// only (tests use it so that a fault fails them).
        /// </summary>
        public static bool RethrowExceptions { get; set; }

        internal static bool SendMessage(Component c, string name, object value)
        {
            MethodInfo method = FindMethod(c.GetType(), name, value == null ? 0 : 1) ?? FindMethod(c.GetType(), name, 0);
            if (method == null)
                return false;
            // ConvertArg turns the value into the parameter's type (an enum by name, others by
            // Convert.ChangeType with the invariant culture), so a string "3" reaches an int
            // parameter as 3; Unity does no such conversion.
            object[] args = method.GetParameters().Length == 0 ? null : new[] { ConvertArg(value, method.GetParameters()[0].ParameterType) };
            try
            {
                method.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                if (RethrowExceptions)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }

        private static object ConvertArg(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            if (type.IsEnum)
                return Enum.Parse(type, value.ToString());
            return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        // ---- Coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { m_owner = owner, m_root = routine };
            c.m_stack.Push(routine);
            s_coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in s_coroutines.Where(r => ReferenceEquals(r.m_owner, owner) && match(r)).ToList())
            {
                c.m_done = true;
                s_coroutines.Remove(c);
            }
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c.m_waitFor;
            if (w is WaitForEndOfFrame)
                return endOfFrame;
            if (endOfFrame)
                return false;
            if (w == null)
                return Time.frameCount > c.m_waitFrame;
            if (w is WaitForSeconds)
                return Time.time >= c.m_waitUntil;
            if (w is Coroutine)
                return ((Coroutine)w).m_done;
            if (w is CustomYieldInstruction)
                return !((CustomYieldInstruction)w).keepWaiting;
            if (w is AsyncOperation)
                return ((AsyncOperation)w).isDone;
            return Time.frameCount > c.m_waitFrame;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_coroutines.ToList())
            {
                if (c.m_done || !s_coroutines.Contains(c))
                    continue;
                if (!Object.IsAlive(c.m_owner) || !c.m_owner.gameObject.activeInHierarchy)
                {
                    c.m_done = true;
                    s_coroutines.Remove(c);
                    continue;
                }
                if (Ready(c, endOfFrame))
                    Step(c);
            }
        }

        /// <summary>
        /// Runs the coroutine up to its next yield and records what that yield waits for.
        /// </summary>
        private static void Step(Coroutine c)
        {
            while (true)
            {
                if (c.m_done)
                    return;
                IEnumerator top = c.m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.m_done = true;
                    s_coroutines.Remove(c);
                    if (RethrowExceptions)
                        throw;
                    return;
                }
                if (c.m_done)
                    return;
                if (!more)
                {
                    c.m_stack.Pop();
                    if (c.m_stack.Count == 0)
                    {
                        c.m_done = true;
                        s_coroutines.Remove(c);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator && !(current is CustomYieldInstruction))
                {
                    c.m_stack.Push((IEnumerator)current);
                    continue;
                }
                c.m_waitFor = current;
                c.m_waitFrame = Time.frameCount;
                if (current is WaitForSeconds)
                    c.m_waitUntil = Time.time + ((WaitForSeconds)current).m_seconds;
                return;
            }
        }

        // ---- Invoke ----

        private class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float At;
            public float Repeat;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_invokes.Add(new InvokeEntry { Owner = owner, Method = method, At = Time.time + time, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_invokes.RemoveAll(i => ReferenceEquals(i.Owner, owner) && (method == null || i.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_invokes.Any(i => ReferenceEquals(i.Owner, owner) && (method == null || i.Method == method));
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry entry in s_invokes.ToList())
            {
                if (!s_invokes.Contains(entry) || Time.time < entry.At)
                    continue;
                if (!Object.IsAlive(entry.Owner))
                {
                    s_invokes.Remove(entry);
                    continue;
                }
                if (entry.Repeat > 0f)
                    entry.At += entry.Repeat;
                else
                    s_invokes.Remove(entry);
                if (entry.Owner.isActiveAndEnabled || entry.Repeat <= 0f)
                    Call(entry.Owner, entry.Method, null);
            }
        }

        // ---- 2D triggers ----

        /// <summary>
        /// The physics step's trigger messages: two enabled 2D colliders on active objects, one of
        /// them a trigger, one of them on a simulated Rigidbody2D and not both on the same one,
        /// get OnTriggerEnter2D when their shapes (bounds in x and y) start to overlap and
        /// OnTriggerExit2D when they stop, on the scripts of the collider's object and of its
        /// body's object.
        /// </summary>
        private static void TriggerContacts()
        {
            s_colliders2D.RemoveAll(c => c.m_destroyed);
            if (s_triggerContacts.Count == 0 && !s_colliders2D.Any(c => c.isTrigger && !c.gameObject.IsAsset))
                return;
            List<Collider2D> colliders = s_colliders2D.Where(c => c.enabled && !c.gameObject.IsAsset && c.gameObject.activeInHierarchy).ToList();
            Dictionary<long, KeyValuePair<Collider2D, Collider2D>> contacts = new Dictionary<long, KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < colliders.Count; i++)
            {
                if (!colliders[i].isTrigger)
                    continue;
                for (int j = 0; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (j == i || b.isTrigger && j < i)
                        continue;
                    Rigidbody2D bodyA = a.GetComponentInParent<Rigidbody2D>(), bodyB = b.GetComponentInParent<Rigidbody2D>();
                    if (!(bodyA != null && bodyA.simulated || bodyB != null && bodyB.simulated) || bodyA != null && bodyA == bodyB)
                        continue;
                    Bounds ba = a.bounds, bb = b.bounds;
                    // Touching edges do not count because the test is strict, and rotation is
                    // ignored because bounds are axis-aligned. No OnTriggerStay2D is sent, and
                    // non-trigger pairs get no collision messages, unlike in Unity's 2D physics.
                    if (Mathf.Abs(ba.center.x - bb.center.x) < Mathf.Abs(ba.extents.x) + Mathf.Abs(bb.extents.x)
                        && Mathf.Abs(ba.center.y - bb.center.y) < Mathf.Abs(ba.extents.y) + Mathf.Abs(bb.extents.y))
                        contacts[Math.Min(a.GetInstanceID(), b.GetInstanceID()) * (1L << 32) + Math.Max(a.GetInstanceID(), b.GetInstanceID())] = new KeyValuePair<Collider2D, Collider2D>(a, b);
                }
            }
            Dictionary<long, KeyValuePair<Collider2D, Collider2D>> previous = s_triggerContacts;
            s_triggerContacts = contacts;
            foreach (KeyValuePair<long, KeyValuePair<Collider2D, Collider2D>> contact in previous.Where(c => !contacts.ContainsKey(c.Key)))
                SendTrigger(contact.Value, "OnTriggerExit2D");
            foreach (KeyValuePair<long, KeyValuePair<Collider2D, Collider2D>> contact in contacts.Where(c => !previous.ContainsKey(c.Key)))
                SendTrigger(contact.Value, "OnTriggerEnter2D");
        }

        private static void SendTrigger(KeyValuePair<Collider2D, Collider2D> pair, string message)
        {
            foreach (KeyValuePair<Collider2D, Collider2D> side in new[] { pair, new KeyValuePair<Collider2D, Collider2D>(pair.Value, pair.Key) })
            {
                if (side.Key.m_destroyed)
                    continue;
                Rigidbody2D body = side.Key.GetComponentInParent<Rigidbody2D>();
                IEnumerable<Component> receivers = side.Key.gameObject.m_components;
                if (body != null && body.gameObject != side.Key.gameObject)
                    receivers = receivers.Concat(body.gameObject.m_components);
                foreach (MonoBehaviour mb in receivers.OfType<MonoBehaviour>().Where(mb => !mb.m_destroyed).ToList())
                    Call(mb, message, new object[] { side.Value });
            }
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> entry in s_pendingDestroy.ToList())
            {
                if (Time.time + 0.00001f < entry.Value)
                    continue;
                s_pendingDestroy.Remove(entry);
                if (Object.IsAlive(entry.Key))
                    DestroyNow(entry.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            // Unity refuses to destroy a Transform; here the whole object is destroyed instead.
            if (component is Transform)
                go = component.gameObject;
            if (go != null)
            {
                List<GameObject> tree = GameObject.EnumerateTree(go, true).ToList();
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_components.ToList())
                        Disable(c);
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_components.ToList())
                        Kill(c);
                    g.m_destroyed = true;
                    s_objects.Remove(g);
                }
                // By reference: a destroyed transform no longer equals itself.
                if (go.transform.parent != null)
                    go.transform.parent.m_children.RemoveAll(t => ReferenceEquals(t, go.transform));
            }
            else if (component != null)
            {
                Disable(component);
                Kill(component);
                component.gameObject.m_components.Remove(component);
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        private static void Disable(Component c)
        {
            if (c.m_enableCalled)
            {
                c.m_enableCalled = false;
                if (c is MonoBehaviour)
                    Call(c, "OnDisable", null);
            }
        }

        private static void Kill(Component c)
        {
            if (c.m_destroyed)
                return;
            if (c is MonoBehaviour)
            {
                s_coroutines.RemoveAll(r => ReferenceEquals(r.m_owner, c));
                s_invokes.RemoveAll(i => ReferenceEquals(i.Owner, c));
                if (c.m_awoken)
                    Call(c, "OnDestroy", null);
            }
            c.m_destroyed = true;
        }
    }
}
