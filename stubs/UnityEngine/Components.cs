// Stand-in for the Unity 4 engine (UnityEngine): the built-in components src uses. They keep the
// state that code sets and reads; nothing is drawn or played. Camera maps world and screen points
// orthographically; Collider2D boxes feed the trigger messages in Engine.cs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Color backgroundColor;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.SceneObjects())
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                return null;
            }
        }

        float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        /// <summary>
        /// Only the position and orthographicSize are used: the camera's rect and rotation are
        /// ignored, unlike Unity, which maps through the viewport rect and the camera's
        /// orientation.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            return new Vector3(Screen.width / 2f + d.x / UnitsPerPixel, Screen.height / 2f + d.y / UnitsPerPixel, d.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width / 2f) * UnitsPerPixel,
                               c.y + (position.y - Screen.height / 2f) * UnitsPerPixel, c.z + position.z);
        }
    }

    public class Texture : Object { }

    public sealed class Sprite : Object
    {
        public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Vector2 mainTextureOffset;
    }

    public class Renderer : Component
    {
        [SerializeField] Material m_material;
        [SerializeField] bool m_enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }

        public Material material
        {
            // Unlike Unity, which hands back an instanced copy of the shared material, this stub
            // keeps one material per renderer, making a white one named after the object on first
            // read.
            get { return m_material ?? (m_material = new Material { name = name }); }
            set { m_material = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public sealed class TextMesh : Component
    {
        public string text = "";
    }

    public sealed class GUIText : Behaviour
    {
        public string text = "";
    }

    public sealed class Font : Object
    {
        public void RequestCharactersInTexture(string characters) { }
    }

    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1f;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop, with no clip length to end it, unlike Unity, where a
        /// non-looping clip stops by itself; PlayOneShot plays nothing at all.
        /// </summary>
        public void Play() { isPlaying = enabled; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
    }

    public sealed class AnimationState
    {
        public float time { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();

        public bool Play() { return true; }
        public void Stop() { }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!m_states.TryGetValue(name, out s)) m_states[name] = s = new AnimationState();
                return s;
            }
        }
    }

    /// <summary>An animation controller in its plainest form: a trigger shows the clip's part (an
    /// attack's hitbox) for the clip's time, as the attack animation does. Nothing else plays.</summary>
    public class Animator : MonoBehaviour
    {
        [Serializable]
        public class Clip
        {
            public string trigger;
            public GameObject part;
            public float time = 0.1f;
        }

        public Clip[] clips = new Clip[0];
        readonly Dictionary<GameObject, float> m_shown = new Dictionary<GameObject, float>();

        public void SetTrigger(string name)
        {
            foreach (Clip clip in clips)
                if (clip.trigger == name && clip.part != null)
                {
                    clip.part.SetActive(true);
                    m_shown[clip.part] = Time.time + clip.time;
                }
        }

        void Update()
        {
            foreach (KeyValuePair<GameObject, float> shown in new List<KeyValuePair<GameObject, float>>(m_shown))
                if (Time.time >= shown.Value)
                {
                    m_shown.Remove(shown.Key);
                    if (shown.Key != null) shown.Key.SetActive(false);
                }
        }
    }

    public sealed class Rigidbody2D : Component
    {
        public bool isKinematic;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal virtual Vector2 BoxSize { get { return new Vector2(0, 0); } }

        internal bool Contains(Vector3 p)
        {
            // Only localScale is used and rotation is ignored, unlike Unity, which sizes and turns
            // the box by the object's world scale and rotation.
            Vector3 c = transform.position + (Vector3)offset, s = transform.localScale;
            return Math.Abs(p.x - c.x) <= Math.Abs(BoxSize.x * s.x) / 2f && Math.Abs(p.y - c.y) <= Math.Abs(BoxSize.y * s.y) / 2f;
        }

        internal bool Overlaps(Collider2D other)
        {
            Vector3 a = transform.position + (Vector3)offset, b = other.transform.position + (Vector3)other.offset;
            Vector3 sa = transform.localScale, sb = other.transform.localScale;
            float w = (Math.Abs(BoxSize.x * sa.x) + Math.Abs(other.BoxSize.x * sb.x)) / 2f;
            float h = (Math.Abs(BoxSize.y * sa.y) + Math.Abs(other.BoxSize.y * sb.y)) / 2f;
            return Math.Abs(a.x - b.x) <= w && Math.Abs(a.y - b.y) <= h;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 BoxSize { get { return size; } }
    }
}
