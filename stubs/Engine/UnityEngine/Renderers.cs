// Plain stand-in of UnityEngine's scene components (UnityEngine): Renderer, SpriteRenderer, MeshRenderer, MeshFilter, TextMesh, AudioSource, Animation and Camera; they hold their state and draw or play nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        bool m_Instanced;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new[] { value }; m_Instanced = false; }
        }
        public Material material { get { Instance(); return sharedMaterial; } }
        public Material[] materials { get { Instance(); return (Material[])m_Materials.Clone(); } }

        // Like Unity, the first use of material(s) gives this renderer its own copies.
        void Instance()
        {
            if (m_Instanced) return;
            m_Instanced = true;
            m_Materials = m_Materials.Select(m => m != null ? new Material(m) { name = m.name + " (Instance)" } : null).ToArray();
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        /// <summary>
        /// Always true and read-only here, while Unity's playOnAwake can be set.
        /// </summary>
        public bool playOnAwake { get; } = true;
        public float time { get; set; }
        public bool isPlaying { get; private set; }
        readonly List<float> m_OneShots = new List<float>();

        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() { Stop(); }

        public void Play() { if (clip == null) return; time = 0f; isPlaying = true; }
        public void Stop() { isPlaying = false; time = 0f; m_OneShots.Clear(); }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        /// <summary>
        /// volumeScale is ignored; only the clip's length is kept, so that Update can count the
        /// shot down.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) m_OneShots.Add(clip.length); }

        void Update()
        {
            float dt = Time.unscaledDeltaTime;
            for (int i = m_OneShots.Count - 1; i >= 0; i--) if ((m_OneShots[i] -= dt) <= 0f) m_OneShots.RemoveAt(i);
            if (!isPlaying) return;
            time += dt;
            if (time < clip.length) return;
            if (loop && clip.length > 0f) time %= clip.length;
            else Stop();
        }
    }

    public sealed class Animation : Behaviour
    {
        [SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
        AnimationClip m_Playing;
        float m_Time;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        /// <summary>
        /// Read-only here and left at WrapMode.Default, so Update relies on the clip's own wrap
        /// mode, while Unity lets this be set.
        /// </summary>
        public WrapMode wrapMode { get; }
        public bool isPlaying { get { return m_Playing != null; } }

        void OnEnable() { if (playAutomatically && clip != null) Play(); }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string animation)
        {
            var c = clip != null && clip.name == animation ? clip : m_Animations.FirstOrDefault(a => a != null && a.name == animation);
            if (c == null) { Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            m_Playing = c;
            m_Time = 0f;
            return true;
        }
        public void Stop() { m_Playing = null; }

        void Update()
        {
            if (m_Playing == null) return;
            m_Time += Time.deltaTime;
            var mode = m_Playing.wrapMode != WrapMode.Default ? m_Playing.wrapMode : wrapMode;
            if (m_Time >= m_Playing.length && mode != WrapMode.Loop && mode != WrapMode.PingPong && mode != WrapMode.ClampForever) m_Playing = null;
        }
    }

    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
                    foreach (var c in go.GetComponents<Camera>()) if (c.enabled) return c;
                return null;
            }
        }

        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; } = 0.3f;
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>
        /// The conversions in this stub always use an orthographic projection built from
        /// orthographicSize, while Unity uses a perspective projection unless the camera is set to
        /// orthographic.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(p.x / (2f * orthographicSize * aspect) + 0.5f, p.y / (2f * orthographicSize) + 0.5f, p.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var p = new Vector3((position.x - 0.5f) * 2f * orthographicSize * aspect, (position.y - 0.5f) * 2f * orthographicSize, position.z);
            return transform.position + transform.rotation * p;
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        }
        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
        }
    }
}
