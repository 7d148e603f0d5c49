// Stand-in for the Unity 4 engine (UnityEngine): the object model. Object with Unity's null rules,
// GameObject, Component, Behaviour, MonoBehaviour, Transform and ScriptableObject. The life cycle,
// the frame loop and Instantiate's copy are in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;
        string m_name = "";

        public virtual string name { get { return m_name; } set { m_name = value; } }

        static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o == null ? IsNull(this) : ReferenceEquals(this, o); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static Object Instantiate(Object original) { return Engine.Instantiate(original); }
        public static void Destroy(Object obj) { Engine.Destroy(obj, false); }
        public static void DestroyImmediate(Object obj) { Engine.Destroy(obj, true); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
            if (go != null) go.transform.root.gameObject.m_keepOnLoad = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsAssignableFrom(typeof(GameObject))) return go;
                foreach (Component c in go.m_components)
                    if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            }
            return null;
        }
    }

    public class ScriptableObject : Object { }

    /// <summary>Thrown, as in Unity, when code uses a GameObject that has been destroyed.</summary>
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class TextAsset : Object
    {
        internal string m_text;
        public string text { get { return m_text; } }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_inScene;
        internal bool m_keepOnLoad;
        Transform m_transform;

        /// <summary>
        /// Any string is accepted, including through Component.tag, which writes here. Unity throws
        /// when a tag that is not defined in the tag manager is assigned.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            m_transform = new Transform();
            Attach(m_transform);
            if (inScene) Engine.AddToScene(this);
        }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            if (c is Transform) m_transform = (Transform)c;
            m_components.Add(c);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.parent)
                    if (!t.gameObject.m_activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            Engine.SetActive(this, value);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>
        /// RequireComponent attributes on the type are never read, so the components they name are
        /// not added alongside it as Unity adds them. Nothing refuses a second Transform either,
        /// where Unity reports an error and adds nothing.
        /// </summary>
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (m_inScene) Engine.ComponentAdded(c);
            return c;
        }

        /// <summary>
        /// Unlike SetActive, this does not throw on a destroyed GameObject and still searches its
        /// components. Unity throws MissingReferenceException in that case.
        /// </summary>
        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in m_components)
                if (c is T && !c.m_destroyed) return (T)c;
            return null;
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            return null;
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            if (!activeInHierarchy) return null;
            T c = GetComponent<T>();
            if (c != null) return c;
            foreach (Transform child in m_transform.m_children)
            {
                c = child.gameObject.GetComponentInChildren<T>();
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            List<T> list = new List<T>();
            Collect(this, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list) where T : Component
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_components)
                if (c is T && !c.m_destroyed) list.Add((T)c);
            foreach (Transform child in go.m_transform.m_children) Collect(child.gameObject, list);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.transform.parent != null || !go.activeInHierarchy) continue;
                if (go.name == name) return go;
                int slash = name.IndexOf('/');
                if (slash > 0 && go.name == name.Substring(0, slash))
                {
                    Transform t = go.transform.Find(name.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            foreach (GameObject go in Engine.SceneObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }

        public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return m_gameObject.GetComponentsInChildren<T>(); }

        /// <summary>
        /// options is ignored, so RequireReceiver gives no error when nothing on the object has the
        /// method. Unity logs an error in that case.
        /// </summary>
        public void SendMessage(string methodName, SendMessageOptions options)
        {
            Engine.SendMessage(m_gameObject, methodName, null);
        }

        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.EnabledChanged(this);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly string m_methodName;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal float m_resumeTime;
        internal bool m_done;
        internal Coroutine m_parent;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_owner = owner;
            m_methodName = methodName;
            m_stack.Push(routine);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string m_level;
        public bool isDone { get; internal set; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;
        internal bool m_live;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            IEnumerator routine = Engine.Call(this, methodName, null) as IEnumerator;
            return Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }
        public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }
    }

    public class Transform : Component, IEnumerable
    {
        [SerializeField] Vector3 m_localPosition;
        [SerializeField] Vector3 m_localEulerAngles;
        [SerializeField] Vector3 m_localScale = Vector3.one;
        Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        // Rotation is kept as Euler angles; points are turned about z only, as the game is 2D.
        static Vector3 Turn(Vector3 v, float degrees)
        {
            double r = degrees * Math.PI / 180.0, c = Math.Cos(r), s = Math.Sin(r);
            return new Vector3((float)(v.x * c - v.y * s), (float)(v.x * s + v.y * c), v.z);
        }

        static float Wrap(float a) { a %= 360f; return a < 0 ? a + 360f : a; }
        static Vector3 Wrap(Vector3 v) { return new Vector3(Wrap(v.x), Wrap(v.y), Wrap(v.z)); }

        Vector3 lossyScale
        {
            get
            {
                Vector3 s = m_localScale;
                if (m_parent != null) s.Scale(m_parent.lossyScale);
                return s;
            }
        }

        Vector3 TransformPoint(Vector3 p)
        {
            p.Scale(lossyScale);
            return position + Turn(p, eulerAngles.z);
        }

        Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Turn(p - position, -eulerAngles.z), s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
        public Vector3 localEulerAngles { get { return Wrap(m_localEulerAngles); } set { m_localEulerAngles = value; } }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Vector3 eulerAngles
        {
            get { return m_parent == null ? localEulerAngles : Wrap(m_parent.eulerAngles + m_localEulerAngles); }
            set { m_localEulerAngles = m_parent == null ? value : value - m_parent.eulerAngles; }
        }

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        internal void SetParent(Transform value, bool worldPositionStays)
        {
            if (value == m_parent) return;
            Vector3 pos = position, euler = eulerAngles, scale = lossyScale;
            if (m_parent != null) m_parent.m_children.Remove(this);
            m_parent = value;
            if (value != null) value.m_children.Add(this);
            if (!worldPositionStays) return;
            position = pos;
            eulerAngles = euler;
            Vector3 ps = value == null ? Vector3.one : value.lossyScale;
            m_localScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
        }

        public Transform root { get { return m_parent == null ? this : m_parent.root; } }
        public int childCount { get { return m_children.Count; } }
        /// <summary>
        /// A bad index throws the list's ArgumentOutOfRangeException, where Unity throws a
        /// UnityException.
        /// </summary>
        public Transform GetChild(int index) { return m_children[index]; }

        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in t.m_children)
                    if (c.gameObject.name == part) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }

        public void DetachChildren()
        {
            foreach (Transform c in m_children.ToArray()) c.parent = null;
        }

        public void Translate(Vector3 translation) { position = position + Turn(translation, eulerAngles.z); }

        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
    }
}
