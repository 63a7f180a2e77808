// Stand-in for the UI Extensions package's scroll snaps (UnityEngine.UI.Extensions): a paged
// scroller that keeps its current page and tells its listeners when the page changes. The
// campaign scroller's pages (ExplicitPages), its scroll cap (MaxPages) and Initialize are part
// of it. Nothing is laid out or animated: a page change takes effect at once.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Base of the scroll snaps: a scroller that rests on one page at a time. The pages are
    /// ExplicitPages; MaxPages (when above 0) caps how far it scrolls.
    /// </summary>
    public abstract class ScrollSnapBase : UIBehaviour
    {
        /// <summary>The event of a page change; it carries the new page.</summary>
        [Serializable]
        public class SelectionPageChangedEvent : UnityEvent<int>
        {
        }

        internal int _currentPage;

        [SerializeField] private SelectionPageChangedEvent _onSelectionPageChangedEvent = new SelectionPageChangedEvent();

        /// <summary>The pages, in order; null until the owner hands them over.</summary>
        public GameObject[] ExplicitPages;

        /// <summary>How many pages, from the first, can be scrolled to (0: all of them).</summary>
        public int MaxPages;

        public SelectionPageChangedEvent OnSelectionPageChangedEvent { get { return _onSelectionPageChangedEvent; } }

        public int CurrentPage { get { return _currentPage; } }

        /// <summary>Sets the scroller up at its first page.</summary>
        public void Initialize() { _currentPage = 0; }

        /// <summary>
        /// Moves to the page (at most the last one that MaxPages allows) and tells the listeners
        /// when the page changed; an index outside the pages is ignored.
        /// </summary>
        public void GoToScreen(int screenIndex)
        {
            var pageCount = ExplicitPages != null ? ExplicitPages.Length : 0;
            if (screenIndex < 0 || screenIndex >= pageCount) return;
            if (MaxPages > 0) screenIndex = Math.Min(screenIndex, MaxPages - 1);
            if (screenIndex == _currentPage) return;
            _currentPage = screenIndex;
            _onSelectionPageChangedEvent.Invoke(_currentPage);
        }

        /// <summary>Lays the pages out again (nothing is laid out here).</summary>
        public void UpdateLayout() { }
    }

    /// <summary>A scroll snap whose pages stand one above the other.</summary>
    public class VerticalScrollSnap : ScrollSnapBase
    {
    }
}
