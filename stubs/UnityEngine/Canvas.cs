// Stand-in for Unity's Canvas, CanvasGroup and Camera (Unity engine): they keep their settings;
// nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0
    }

    /// <summary>The root of a UI.</summary>
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }

        public bool overrideSorting { get; set; }

        /// <summary>The outermost canvas above this one (itself when there is none).</summary>
        public Canvas rootCanvas
        {
            get
            {
                var canvases = GetComponentsInParent<Canvas>(true);
                return canvases.Length > 0 ? canvases[canvases.Length - 1] : this;
            }
        }

        public static void ForceUpdateCanvases() { }
    }

    /// <summary>Alpha and input for a group of UI elements.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float _alpha = 1f;

        public float alpha { get { return _alpha; } set { _alpha = Mathf.Clamp01(value); } }

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;
    }

    /// <summary>
    /// A camera; it renders nothing. It keeps its projection settings and converts points between
    /// the screen, the viewport and the world as Unity does.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        [SerializeField] private bool _orthographic;
        [SerializeField] private float _orthographicSize = 5f;
        [SerializeField] private float _fieldOfView = 60f;

        public bool orthographic { get { return _orthographic; } set { _orthographic = value; } }

        public float orthographicSize { get { return _orthographicSize; } set { _orthographicSize = value; } }

        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        /// <summary>Where the camera renders: a render texture, or the screen when null.</summary>
        public RenderTexture targetTexture { get; set; }

        /// <summary>The enabled cameras of the active objects.</summary>
        public static Camera[] allCameras { get { return FindObjectsOfType<Camera>(); } }

        public static int allCamerasCount { get { return allCameras.Length; } }

        /// <summary>Renders the camera once: nothing is drawn.</summary>
        public void Render() { }

        private float PixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }

        private float PixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        // Half the size of the view, in world units, at the given distance in front of the camera.
        private Vector2 HalfExtent(float distance)
        {
            var halfHeight = _orthographic ? _orthographicSize : distance * Mathf.Tan(_fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * PixelWidth / PixelHeight, halfHeight);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var half = HalfExtent(position.z);
            var local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var half = HalfExtent(local.z);
            return new Vector3(half.x == 0f ? 0.5f : local.x / half.x * 0.5f + 0.5f, half.y == 0f ? 0.5f : local.y / half.y * 0.5f + 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / PixelWidth, position.y / PixelHeight, position.z));
        }

        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                {
                    if (c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }
    }
}
