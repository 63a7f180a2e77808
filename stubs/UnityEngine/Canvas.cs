// Stand-in for Unity's Canvas and CanvasGroup (Unity engine): they keep their settings; nothing is
// drawn.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    /// <summary>The root of a UI.</summary>
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode _renderMode;
        [SerializeField] private int _sortingOrder;
        [SerializeField] private bool _overrideSorting;

        public RenderMode renderMode { get { return _renderMode; } set { _renderMode = value; } }

        public int sortingOrder { get { return _sortingOrder; } set { _sortingOrder = value; } }

        public bool overrideSorting { get { return _overrideSorting; } set { _overrideSorting = value; } }

        public Camera worldCamera { get; set; }

        public float scaleFactor { get; set; } = 1f;

        public static void ForceUpdateCanvases() { }
    }

    /// <summary>Alpha and input for a group of UI elements.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float _alpha = 1f;
        [SerializeField] private bool _interactable = true;
        [SerializeField] private bool _blocksRaycasts = true;
        [SerializeField] private bool _ignoreParentGroups;

        public float alpha { get { return _alpha; } set { _alpha = Mathf.Clamp01(value); } }

        public bool interactable { get { return _interactable; } set { _interactable = value; } }

        public bool blocksRaycasts { get { return _blocksRaycasts; } set { _blocksRaycasts = value; } }

        public bool ignoreParentGroups { get { return _ignoreParentGroups; } set { _ignoreParentGroups = value; } }
    }

    /// <summary>A camera; it renders nothing.</summary>
    public sealed class Camera : Behaviour
    {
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
