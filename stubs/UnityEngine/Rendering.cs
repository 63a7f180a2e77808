// Stand-in for Unity's rendering types (Unity engine): renderers, meshes, render textures and
// screen capture keep their values and draw nothing; a screen capture is a black image file.
using System;
using System.IO;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Nothing = 4
    }

    /// <summary>A blank texture that a camera can render into.</summary>
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>The render target that ReadPixels reads (null: the screen).</summary>
        public static RenderTexture active { get; set; }

        /// <summary>Frees the texture's memory; a blank texture holds none.</summary>
        public void Release() { }
    }

    /// <summary>Saves screenshots: a black PNG of the screen's size where asked.</summary>
    public static class ScreenCapture
    {
        /// <summary>
        /// Writes the screenshot; a relative file name lands in the data folder, as on a device.
        /// </summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            var scale = Math.Max(1, superSize);
            var path = Path.Combine(Application.persistentDataPath, filename);
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            File.WriteAllBytes(path, ImageEncoder.BlackPng(Screen.width * scale, Screen.height * scale));
        }
    }

    /// <summary>A mesh: its vertices, texture coordinates and triangles.</summary>
    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];

        public Vector2[] uv { get; set; } = new Vector2[0];

        public int[] triangles { get; set; } = new int[0];
    }

    /// <summary>Per-renderer material values (nothing reads them back, so they are not kept).</summary>
    public sealed class MaterialPropertyBlock
    {
        public void SetFloat(int nameID, float value) { }
    }

    /// <summary>
    /// Base of the renderers: enabled, material and sorting. Reading material makes the renderer's
    /// own copy of its shared material (a blank one when it has none), as in Unity.
    /// </summary>
    public class Renderer : Component
    {
        [SerializeField] private Material _sharedMaterial;
        [SerializeField] private int _sortingOrder;
        [SerializeField] private int _sortingLayerID;
        private bool _ownMaterial;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return _sharedMaterial; }
            set
            {
                _sharedMaterial = value;
                _ownMaterial = false;
            }
        }

        public Material material
        {
            get
            {
                if (!_ownMaterial)
                {
                    _sharedMaterial = _sharedMaterial != null ? new Material(_sharedMaterial) : new Material((Shader)null);
                    _ownMaterial = true;
                }
                return _sharedMaterial;
            }
            set
            {
                _sharedMaterial = value;
                _ownMaterial = true;
            }
        }

        public int sortingOrder { get { return _sortingOrder; } set { _sortingOrder = value; } }

        public int sortingLayerID { get { return _sortingLayerID; } set { _sortingLayerID = value; } }

        public void GetPropertyBlock(MaterialPropertyBlock properties) { }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { }
    }

    /// <summary>Holds the mesh that a mesh renderer draws.</summary>
    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    /// <summary>Draws a mesh (nothing here).</summary>
    public sealed class MeshRenderer : Renderer
    {
    }

    /// <summary>Draws a sprite (nothing here); keeps its sprite and colour.</summary>
    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private Color _color = Color.white;

        public Sprite sprite { get { return _sprite; } set { _sprite = value; } }

        public Color color { get { return _color; } set { _color = value; } }
    }

    /// <summary>Draws a line through its points (nothing here; nothing reads the points back).</summary>
    public sealed class LineRenderer : Renderer
    {
        public int positionCount { get; set; }

        public float widthMultiplier { get; set; } = 1f;

        public void SetPositions(Vector3[] positions) { }
    }
}
