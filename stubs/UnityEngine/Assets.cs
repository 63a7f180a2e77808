// Stand-in for Unity's art assets (Unity engine): Sprite, Texture, Texture2D, AudioClip, Material
// and Shader are blank placeholders with the values that the game reads; a Texture2D keeps the
// pixels that are set on it.
using System;

namespace UnityEngine
{
    /// <summary>A blank texture of a given size.</summary>
    public class Texture : Object
    {
        public int width { get; set; }

        public int height { get; set; }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        DXT1 = 10
    }

    /// <summary>
    /// A texture with pixels (rows from the bottom up, black until set). Reading pixels from the
    /// screen or a render target reads black: the stand-in draws nothing.
    /// </summary>
    public class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        public Color[] GetPixels()
        {
            var pixels = new Color[width * height];
            if (_pixels != null && _pixels.Length == pixels.Length) Array.Copy(_pixels, pixels, pixels.Length);
            else for (var i = 0; i < pixels.Length; i++) pixels[i] = Color.black;
            return pixels;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != width * height) throw new ArgumentException("Texture2D.SetPixels: size of data to be filled does not match the texture size");
            _pixels = (Color[])colors.Clone();
        }

        /// <summary>Copies the source rectangle of the active render target (black) to destX, destY.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            if (_pixels == null || _pixels.Length != width * height) return;
            for (var y = Math.Max(0, destY); y < Math.Min(height, destY + (int)source.height); y++)
            {
                for (var x = Math.Max(0, destX); x < Math.Min(width, destX + (int)source.width); x++) _pixels[y * width + x] = Color.black;
            }
        }

        public void Apply() { }

        /// <summary>The texture as a PNG file: black, as the stand-in draws nothing.</summary>
        public byte[] EncodeToPNG() { return ImageEncoder.BlackPng(width, height); }

        /// <summary>The texture's file where a JPEG is asked for: the same black PNG.</summary>
        public byte[] EncodeToJPG() { return ImageEncoder.BlackPng(width, height); }
    }

    /// <summary>A blank sprite.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public Rect textureRect { get { return rect; } }

        public float pixelsPerUnit { get; private set; } = 100f;

        /// <summary>Whether the sprite sits in an atlas; a made sprite never does.</summary>
        public bool packed { get { return false; } }

        /// <summary>The sprite's extent in world units.</summary>
        public Bounds bounds { get { return new Bounds { size = rect.size / pixelsPerUnit }; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit };
        }
    }

    /// <summary>A silent audio clip.</summary>
    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }

        public bool SetData(float[] data, int offsetSamples) { return true; }
    }

    /// <summary>A shader found by name.</summary>
    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }

        /// <summary>Unity's id of a shader property name.</summary>
        public static int PropertyToID(string name) { return Animator.StringToHash(name); }
    }

    /// <summary>A material that keeps its values.</summary>
    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
        }

        public Shader shader { get; set; }

        public Color color { get; set; } = Color.white;

        public Texture mainTexture { get; set; }

        public void SetFloat(string name, float value) { }

        public void SetInt(string name, int value) { }

        public void SetTexture(string name, Texture value) { }
    }
}
