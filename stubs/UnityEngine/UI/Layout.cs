// Stand-in for UnityEngine.UI's layout and scrolling components (Unity UI): they keep their
// settings and scroll positions; nothing is laid out or drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// A scrolling view over a content rectangle. It keeps its normalized scroll position (nothing
    /// is laid out, so the position is not worked out from the content); as in Unity, its
    /// onValueChanged listeners hear in LateUpdate of a frame in which the position changed.
    /// </summary>
    public class ScrollRect : UIBehaviour
    {
        /// <summary>The event of a scroll position change.</summary>
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private ScrollRectEvent _onValueChanged = new ScrollRectEvent();
        [SerializeField] private Vector2 _normalizedPosition = new Vector2(0f, 1f);
        private Vector2 _prevNormalizedPosition;

        public ScrollRectEvent onValueChanged { get { return _onValueChanged; } }

        /// <summary>0 is the bottom, 1 the top.</summary>
        public float verticalNormalizedPosition
        {
            get { return _normalizedPosition.y; }
            set { _normalizedPosition.y = value; }
        }

        private void OnEnable()
        {
            _prevNormalizedPosition = _normalizedPosition;
        }

        private void LateUpdate()
        {
            if (_normalizedPosition == _prevNormalizedPosition) return;
            _prevNormalizedPosition = _normalizedPosition;
            _onValueChanged.Invoke(_normalizedPosition);
        }
    }

    /// <summary>The layout sizes of an element.</summary>
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private float _minHeight = -1f;

        public float minHeight { get { return _minHeight; } set { _minHeight = value; } }
    }

    /// <summary>Fits the rectangle to its content (nothing is laid out here).</summary>
    public class ContentSizeFitter : UIBehaviour
    {
    }

    /// <summary>Base of the layout groups.</summary>
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    /// <summary>Lays children out in a grid of cells.</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] private Vector2 _cellSize = new Vector2(100f, 100f);

        public Vector2 cellSize { get { return _cellSize; } set { _cellSize = value; } }
    }

    /// <summary>Rebuilds layouts; the stand-in lays nothing out.</summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
