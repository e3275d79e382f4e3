// Stand-in for the Unity engine's assets: TextAsset (a file's text), and blank Sprite, Texture2D,
// AudioClip, Material, Shader, Font and animation controllers, since the game's art is not here.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            m_bytes = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] bytes)
        {
            m_bytes = bytes;
        }

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(m_bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public byte[] bytes
        {
            get { return m_bytes; }
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 64;
        public virtual int height { get; set; } = 64;
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture2D : Texture
    {
        private Color[] m_pixels;

        public Texture2D() : this(64, 64)
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_pixels = new Color[width * height];
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates are always clamped in this stub, while Unity clamps or
            // repeats them according to wrapMode.
            return m_pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
                m_pixels[y * width + x] = color;
        }

        public Color[] GetPixels()
        {
            return (Color[])m_pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            m_pixels = (Color[])colors.Clone();
        }

        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }

        /// <summary>
        /// Image decoding is not stood in for: the texture keeps its size and the bytes are held.
        /// </summary>
        internal bool LoadImageBytes(byte[] data)
        {
            // Any non-empty data counts as success here, while Unity returns false for bytes that
            // are not a PNG or JPG image.
            return data != null && data.Length > 0;
        }

        public byte[] EncodeToPNG()
        {
            // This stub always returns an empty array, unlike Unity, which returns the texture
            // encoded as PNG.
            return new byte[0];
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            return tex.LoadImageBytes(data);
        }

        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            return tex.LoadImageBytes(data);
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            return new byte[0];
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        private Rect m_rect = new Rect(0f, 0f, 64f, 64f);
        private Vector2 m_pivot = new Vector2(32f, 32f);
        private Texture2D m_texture;
        private float m_pixelsPerUnit = 100f;

        public Rect rect { get { return m_rect; } }
        public Rect textureRect { get { return m_rect; } }
        public Vector2 pivot { get { return m_pivot; } }
        public float pixelsPerUnit { get { return m_pixelsPerUnit; } }
        public Texture2D texture { get { return m_texture; } }
        public Vector4 border { get { return Vector4.zero; } }

        public Bounds bounds
        {
            get { return new Bounds(Vector3.zero, new Vector3(m_rect.width / m_pixelsPerUnit, m_rect.height / m_pixelsPerUnit, 0f)); }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite
            {
                m_texture = texture,
                m_rect = rect,
                m_pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                m_pixelsPerUnit = pixelsPerUnit,
                name = texture == null ? string.Empty : texture.name
            };
        }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// A blank clip lasts one second.
        /// </summary>
        public float length { get; set; } = 1f;
        public int samples { get { return (int)(length * frequency); } }
        public int frequency { get { return 44100; } }
        public int channels { get { return 2; } }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // This stub gives a new shader for any name, unlike Unity, which returns null when no
            // shader of that name is found.
            return new Shader { name = name };
        }

        public static int PropertyToID(string name)
        {
            return name.GetHashCode();
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> m_properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            foreach (KeyValuePair<string, object> pair in source.m_properties)
                m_properties[pair.Key] = pair.Value;
        }

        internal Material()
        {
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; }

        public void SetFloat(string name, float value) { m_properties[name] = value; }
        /// <summary>
        /// The value is kept under the ID's decimal text, so a value set by name is not seen
        /// through this ID, unlike Unity, where the name and its ID reach one property.
        /// </summary>
        public void SetFloat(int nameID, float value) { m_properties[nameID.ToString()] = value; }
        public float GetFloat(string name) { return m_properties.TryGetValue(name, out object v) && v is float ? (float)v : 0f; }
        public float GetFloat(int nameID) { return GetFloat(nameID.ToString()); }
        public void SetInt(string name, int value) { m_properties[name] = value; }
        public int GetInt(string name) { return m_properties.TryGetValue(name, out object v) && v is int ? (int)v : 0; }
        public void SetColor(string name, Color value) { m_properties[name] = value; }
        public void SetColor(int nameID, Color value) { m_properties[nameID.ToString()] = value; }
        public Color GetColor(string name) { return m_properties.TryGetValue(name, out object v) && v is Color ? (Color)v : Color.white; }
        public void SetVector(string name, Vector4 value) { m_properties[name] = value; }
        public Vector4 GetVector(string name) { return m_properties.TryGetValue(name, out object v) && v is Vector4 ? (Vector4)v : Vector4.zero; }
        public void SetTexture(string name, Texture value) { m_properties[name] = value; }
        public Texture GetTexture(string name) { return m_properties.TryGetValue(name, out object v) ? v as Texture : null; }
        /// <summary>
        /// This is true only once a value was set through this stub, unlike Unity, which asks the
        /// material's shader.
        /// </summary>
        public bool HasProperty(string name) { return m_properties.ContainsKey(name); }
        public void EnableKeyword(string keyword) { m_properties["#" + keyword] = true; }
        public void DisableKeyword(string keyword) { m_properties.Remove("#" + keyword); }
    }

    public class Font : Object
    {
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // This only constructs the object, while Unity also calls Awake and OnEnable on a new
            // ScriptableObject.
            return (T)Activator.CreateInstance(typeof(T), true);
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }
    }
}
