// Stand-in for the Unity 4 engine (UnityEngine): the player loop that the host drives. It keeps the
// scene, calls the MonoBehaviour messages by name as Unity does, runs coroutines and Invoke, sends
// 2D trigger messages, copies objects for Instantiate and destroys them. Time is simulated: the
// host calls Step with a fixed frame time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_scene = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_invokes = new List<Invocation>();
        static readonly List<Object> s_pendingDestroy = new List<Object>();
        static readonly List<AsyncOperation> s_pendingLoads = new List<AsyncOperation>();
        static readonly List<Action> s_later = new List<Action>();
        static readonly HashSet<long> s_contacts = new HashSet<long>();
        static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

        class Invocation { public MonoBehaviour Owner; public string Method; public float Time; }

        /// <summary>Set when the code calls Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Exceptions thrown by game code inside a message, coroutine or Invoke (logged, then the loop goes on, as in Unity).</summary>
        public static int ExceptionCount { get; private set; }

        internal static IEnumerable<GameObject> SceneObjects() { return s_scene.ToArray(); }

        /// <summary>The scene's root objects, in the order they were made.</summary>
        public static List<GameObject> Roots() { return s_scene.FindAll(go => go.transform.parent == null); }

        /// <summary>Empties the scene and the engine state (a new run, or a test's own world).</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_scene.ToArray())
                if (!go.m_destroyed && go.transform.parent == null) Destroy(go, true);
            s_scene.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_invokes.Clear();
            s_pendingDestroy.Clear(); s_pendingLoads.Clear(); s_contacts.Clear(); s_later.Clear();
            Time.Reset();
            Input.Reset();
            Social.Reset();
            QuitRequested = false;
            ExceptionCount = 0;
            s_pressed = s_lastTouchOver = null;
        }

        // ---------------------------------------------------------------- messages

        // A message with an argument goes to a one-parameter method of that name, or else to one
        // without parameters; one without an argument (Invoke, the life cycle) only to the latter.
        static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            string key = type.FullName + ":" + name + withArg;
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found)) return found;
            for (int count = withArg ? 1 : 0; count >= 0 && found == null; count--)
                for (Type t = type; t != null && found == null; t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length == count) { found = m; break; }
            s_methods[key] = found;
            return found;
        }

        internal static object Call(object target, string method, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), method, arg != null);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
                return null;
            }
        }

        internal static void LogException(Exception e)
        {
            ExceptionCount++;
            Console.Error.WriteLine(e);
        }

        static void Message(MonoBehaviour b, string method, object arg = null)
        {
            if (!b.m_destroyed) Call(b, method, arg);
        }

        internal static List<T> FindAll<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (GameObject go in s_scene.ToArray())
                foreach (Component c in go.m_components)
                    if (c is T && !c.m_destroyed) list.Add((T)c);
            return list;
        }

        /// <summary>Calls the method on every MonoBehaviour of the object, as GameObject.SendMessage does.</summary>
        public static void SendMessage(GameObject go, string method, object arg)
        {
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour) Message((MonoBehaviour)c, method, arg);
        }

        // ---------------------------------------------------------------- life cycle

        internal static void AddToScene(GameObject go)
        {
            go.m_inScene = true;
            s_scene.Add(go);
        }

        static void Live(MonoBehaviour b)
        {
            if (b.m_live) return;
            b.m_live = true;
            s_behaviours.Add(b);
        }

        static void Awake(MonoBehaviour b)
        {
            if (b.m_awoken || b.m_destroyed) return;
            b.m_awoken = true;
            Message(b, "Awake");
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null) return;
            Live(b);
            if (!c.gameObject.activeInHierarchy) return;
            Awake(b);
            if (b.enabled) Message(b, "OnEnable");
        }

        // Awake and OnEnable for a tree that has just become active in the scene, parents first.
        static void Activate(GameObject go)
        {
            if (!go.m_activeSelf) return;
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || b.m_destroyed) continue;
                Live(b);
                Awake(b);
                if (b.enabled && go.activeInHierarchy) Message(b, "OnEnable");
            }
            foreach (Transform child in go.transform.m_children.ToArray()) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            if (!go.m_activeSelf) return;
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || !b.m_awoken) continue;
                StopCoroutines(b, null);
                if (b.enabled) Message(b, "OnDisable");
            }
            foreach (Transform child in go.transform.m_children.ToArray()) Deactivate(child.gameObject);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.m_activeSelf == value) return;
            bool wasActive = go.activeInHierarchy;
            if (!value && wasActive && go.m_inScene) Deactivate(go);
            go.m_activeSelf = value;
            if (value && go.activeInHierarchy && go.m_inScene) Activate(go);
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour b = behaviour as MonoBehaviour;
            if (b == null || !b.m_awoken || !b.gameObject.activeInHierarchy) return;
            Message(b, b.enabled ? "OnEnable" : "OnDisable");
        }

        // ---------------------------------------------------------------- Instantiate

        internal static Object Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject;
            if (original is Component) source = ((Component)original).gameObject;
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject root = CloneTree(source, null, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map)
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            Register(root);
            if (root.activeInHierarchy) Activate(root);
            return original is Component ? (Object)map[original] : root;
        }

        static void Register(GameObject go)
        {
            AddToScene(go);
            foreach (Component c in go.m_components)
                if (c is MonoBehaviour) Live((MonoBehaviour)c);
            foreach (Transform child in go.transform.m_children) Register(child.gameObject);
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name, false);
            go.tag = source.tag;
            go.layer = source.layer;
            go.m_activeSelf = source.m_activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Transform child in source.transform.m_children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        // Copies what Unity serializes: public or [SerializeField] fields of serializable types.
        // References to objects of the copied tree point at the copies.
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
                }
            }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializable(f.FieldType);
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsSerializable;
        }

        static object CopyValue(object value, Type type, Dictionary<object, object> map)
        {
            // A null field of a plain [Serializable] class stays null in the copy, unlike Unity,
            // whose serializer fills such a field with a new instance.
            if (value == null || type.IsPrimitive || type.IsEnum || value is string) return value;
            if (value is Object)
            {
                object mapped;
                return map.TryGetValue(value, out mapped) ? mapped : value;
            }
            if (value is Array)
            {
                Array a = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), type.GetElementType(), map), i);
                return copy;
            }
            if (value is IList)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                Type item = type.GetGenericArguments()[0];
                foreach (object o in (IList)value) copy.Add(CopyValue(o, item, map));
                return copy;
            }
            object clone = New(value.GetType());
            CopyFields(value, clone, map);
            return clone;
        }

        // A [Serializable] class may have no parameterless constructor; Unity makes it without one.
        internal static object New(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }

        // ---------------------------------------------------------------- Destroy

        internal static void Destroy(Object obj, bool immediate)
        {
            if (obj == null) return;
            if (!immediate)
            {
                if (!s_pendingDestroy.Contains(obj)) s_pendingDestroy.Add(obj);
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy && go.m_inScene) Deactivate(go);
                DestroyTree(go);
                go.transform.SetParent(null, false);
                return;
            }
            Component c = obj as Component;
            if (c == null) { obj.m_destroyed = true; return; }
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && b.m_awoken)
            {
                StopCoroutines(b, null);
                if (b.enabled && c.gameObject.activeInHierarchy) Message(b, "OnDisable");
                Message(b, "OnDestroy");
            }
            c.m_destroyed = true;
            c.gameObject.m_components.Remove(c);
            s_behaviours.Remove(b);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.m_children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && b.m_awoken)
                {
                    StopCoroutines(b, null);
                    Message(b, "OnDestroy");
                }
                c.m_destroyed = true;
                if (b != null) s_behaviours.Remove(b);
            }
            go.m_destroyed = true;
            s_scene.Remove(go);
        }

        // ---------------------------------------------------------------- coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine(owner, routine, methodName);
            if (routine == null || !owner.gameObject.activeInHierarchy)
            {
                if (routine != null) Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.m_done = true;
                return co;
            }
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
                if (co.m_owner == owner && (methodName == null || co.m_methodName == methodName))
                {
                    co.m_done = true;
                    s_coroutines.Remove(co);
                }
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        static void Advance(Coroutine co)
        {
            while (!co.m_done)
            {
                IEnumerator top = co.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); more = false; co.m_stack.Clear(); }
                if (!more)
                {
                    if (co.m_stack.Count > 0) co.m_stack.Pop();
                    if (co.m_stack.Count > 0) continue;
                    Finish(co);
                    return;
                }
                object y = top.Current;
                if (y is IEnumerator) { co.m_stack.Push((IEnumerator)y); continue; }
                if (y is Coroutine && !((Coroutine)y).m_done) { ((Coroutine)y).m_parent = co; co.m_wait = y; return; }
                if (y is Coroutine) continue;
                if (y is WaitForSeconds) co.m_resumeTime = Time.time + ((WaitForSeconds)y).m_seconds;
                co.m_wait = y;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_done = true;
            s_coroutines.Remove(co);
            Coroutine parent = co.m_parent;
            if (parent != null && !parent.m_done && parent.m_wait == co)
            {
                parent.m_wait = null;
                Advance(parent);
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.m_done || co.m_owner.m_destroyed) continue;
                object w = co.m_wait;
                if (w is Coroutine) continue;
                if ((w is WaitForEndOfFrame) != endOfFrame) continue;
                if (w is WaitForSeconds && Time.time < co.m_resumeTime) continue;
                if (w is AsyncOperation && !((AsyncOperation)w).isDone) continue;
                co.m_wait = null;
                Advance(co);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time)
        {
            s_invokes.Add(new Invocation { Owner = owner, Method = method, Time = Time.time + time });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_invokes.RemoveAll(i => i.Owner == owner && i.Method == method);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_invokes.Exists(i => i.Owner == owner && i.Method == method);
        }

        static void RunInvokes()
        {
            foreach (Invocation i in s_invokes.ToArray())
            {
                if (i.Time > Time.time || !s_invokes.Contains(i)) continue;
                s_invokes.Remove(i);
                if (!i.Owner.m_destroyed) Call(i.Owner, i.Method, null);
            }
        }

        /// <summary>An outside service's answer, delivered at the start of the next frame.</summary>
        internal static void Later(Action answer) { s_later.Add(answer); }

        // ---------------------------------------------------------------- levels and quitting

        internal static AsyncOperation LoadLevelAsync(string level)
        {
            AsyncOperation op = new AsyncOperation { m_level = level };
            s_pendingLoads.Add(op);
            return op;
        }

        static void LoadLevels()
        {
            foreach (AsyncOperation op in s_pendingLoads.ToArray())
            {
                s_pendingLoads.Remove(op);
                // The named scene is not written, so it loads empty: every object that
                // DontDestroyOnLoad did not keep goes.
                foreach (GameObject go in s_scene.ToArray())
                    if (!go.m_destroyed && go.transform.parent == null && !go.m_keepOnLoad) Destroy(go, true);
                Time.LevelLoaded();
                op.isDone = true;
            }
        }

        internal static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (MonoBehaviour b in s_behaviours.ToArray())
                if (b.m_awoken && b.gameObject.activeInHierarchy) Message(b, "OnApplicationQuit");
        }

        // ---------------------------------------------------------------- the frame

        static IEnumerable<MonoBehaviour> Running()
        {
            foreach (MonoBehaviour b in s_behaviours.ToArray())
                if (!b.m_destroyed && b.m_awoken && b.enabled && b.gameObject.activeInHierarchy) yield return b;
        }

        /// <summary>Runs one frame of simulated time.</summary>
        public static void Step(float deltaTime)
        {
            // While a request is in flight a frame lasts its time in real time too, so the game's
            // timeouts, counted in frame time, mean on a server what they mean on a device.
            if (WWW.InFlight) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(deltaTime));
            Time.Advance(deltaTime);
            LoadLevels();
            MouseMessages();
            foreach (Action answer in s_later.ToArray())
            {
                s_later.Remove(answer);
                try { answer(); }
                catch (Exception e) { LogException(e); }
            }
            foreach (MonoBehaviour b in Running())
                if (!b.m_started) { b.m_started = true; Message(b, "Start"); }
            // FixedUpdate runs exactly once per Step, whatever deltaTime is, unlike Unity, which
            // runs it on its own fixed timestep, zero or several times a frame.
            foreach (MonoBehaviour b in Running()) Message(b, "FixedUpdate");
            Triggers();
            foreach (MonoBehaviour b in Running())
                if (b.m_started) Message(b, "Update");
            RunCoroutines(false);
            RunInvokes();
            foreach (MonoBehaviour b in Running())
                if (b.m_started) Message(b, "LateUpdate");
            RunCoroutines(true);
            foreach (Object o in s_pendingDestroy.ToArray()) Destroy(o, true);
            s_pendingDestroy.Clear();
            Input.EndFrame();
        }

        /// <summary>Runs frames of fixed length until the simulated seconds have passed.</summary>
        public static void Run(float seconds, float frameTime = 1f / 60f)
        {
            for (float t = 0; t < seconds - 1e-5f && !QuitRequested; t += frameTime) Step(frameTime);
        }

        static GameObject s_pressed;

        // A touch acts as the mouse: OnMouseDown on the collider under the finger when it lands,
        // OnMouseUp when it lifts, and OnMouseUpAsButton when it lifts over the same collider.
        static void MouseMessages()
        {
            GameObject under = null;
            Camera cam = Camera.main;
            if (Input.touchCount > 0 && cam != null)
            {
                Vector3 p = cam.ScreenToWorldPoint(Input.GetTouch(0).position);
                foreach (GameObject go in s_scene)
                {
                    Collider2D c = go.activeInHierarchy ? go.GetComponent<Collider2D>() : null;
                    // When colliders overlap under the finger the last one in scene order wins,
                    // unlike Unity, which picks the nearest hit; only 2D colliders and the first
                    // touch are considered.
                    if (c != null && c.enabled && c.Contains(p)) under = go;
                }
            }
            if (Input.touchCount > 0 && s_pressed == null && under != null)
            {
                s_pressed = under;
                SendMessage(under, "OnMouseDown", null);
            }
            else if (Input.touchCount == 0 && s_pressed != null)
            {
                GameObject pressed = s_pressed;
                s_pressed = null;
                if (pressed == null) return;
                SendMessage(pressed, "OnMouseUp", null);
                if (s_lastTouchOver == pressed) SendMessage(pressed, "OnMouseUpAsButton", null);
            }
            if (Input.touchCount > 0) s_lastTouchOver = under;
        }

        static GameObject s_lastTouchOver;

        // 2D triggers: OnTriggerEnter2D when the boxes of two active colliders begin to overlap and
        // at least one of them is a trigger.
        static void Triggers()
        {
            List<Collider2D> colliders = new List<Collider2D>();
            foreach (GameObject go in s_scene)
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_components)
                        if (c is Collider2D && ((Collider2D)c).enabled && !c.m_destroyed) colliders.Add((Collider2D)c);
            HashSet<long> now = new HashSet<long>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || !a.Overlaps(b)) continue;
                    long key = Key(a, b);
                    now.Add(key);
                    if (s_contacts.Contains(key)) continue;
                    TriggerEnter(a.gameObject, b);
                    TriggerEnter(b.gameObject, a);
                }
            s_contacts.Clear();
            s_contacts.UnionWith(now);
        }

        static long Key(Object a, Object b)
        {
            long x = (uint)a.GetHashCode(), y = (uint)b.GetHashCode();
            return x < y ? (x << 32) | y : (y << 32) | x;
        }

        static void TriggerEnter(GameObject go, Collider2D other)
        {
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour && ((MonoBehaviour)c).m_awoken) Message((MonoBehaviour)c, "OnTriggerEnter2D", other);
        }
    }
}
