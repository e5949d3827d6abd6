// Plain stand-in of UnityEngine's asset types (UnityEngine): ScriptableObject, Sprite, Texture2D, Material, Shader, Mesh, AudioClip, AnimationClip; art is a blank placeholder with a name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.Loaded();
            return so;
        }

        internal void Loaded()
        {
            Messages.Call(this, "Awake");
            Messages.Call(this, "OnEnable");
        }

        internal override void DestroyNow()
        {
            Messages.Call(this, "OnDisable");
            Messages.Call(this, "OnDestroy");
            base.DestroyNow();
        }
    }

    public class Texture : Object
    {
        /// <summary>
        /// Width and height are always 0 in this stub, unlike Unity, where a texture reports its
        /// size in pixels.
        /// </summary>
        public virtual int width { get; }
        public virtual int height { get; }
    }

    public class Texture2D : Texture
    {
        internal Texture2D() { }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; internal set; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// Any name gives a Shader here: the first call makes one and later calls return the same
        /// instance. Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!s_Shaders.TryGetValue(name, out var s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value;
        }
        internal Material() { }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string name, Color value) { m_Props[name] = value; }
        public Color GetColor(string name) { return m_Props.TryGetValue(name, out var v) && v is Color c ? c : Color.white; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Color[] colors { get; set; } = new Color[0];
        public Vector3[] normals { get; set; } = new Vector3[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            colors = new Color[0];
            normals = new Vector3[0];
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                var f = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object { }
}
