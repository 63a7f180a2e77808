using System;
using System.Collections.Generic;

namespace DorlaVia.View.Window.DataStructures
{
    /// <summary>
    /// Every loaded window instance of the window manager, open or pooled, looked up by its
    /// definition and state.
    /// </summary>
    public class WindowsStorage
    {
        private readonly List<WindowDetail> _windowDetails = new List<WindowDetail>();

        /// <summary>
        /// Returns the first stored instance of the definition (compared by reference) in the given
        /// state, or null.
        /// </summary>
        public WindowDetail GetWindowDetail(WindowDefinition windowDefinition, WindowDetail.WindowState state)
        {
            for (int i = 0; i < _windowDetails.Count; i++)
            {
                var windowDetail = _windowDetails[i];
                if (windowDetail.WindowDefinition == windowDefinition && windowDetail.State == state)
                {
                    return windowDetail;
                }
            }

            return null;
        }

        public void AddWindowDetail(WindowDetail windowDetail)
        {
            if (!_windowDetails.Contains(windowDetail))
            {
                _windowDetails.Add(windowDetail);
            }
        }

        public void RemoveWindowDetail(WindowDetail windowDetail)
        {
            _windowDetails.Remove(windowDetail);
        }

        /// <summary>
        /// Runs over a copy, so the action may remove details from this storage.
        /// </summary>
        public void RunOnAllWindowDetails(Action<WindowDetail> action)
        {
            var windowDetails = _windowDetails.ToArray();
            for (int i = 0; i < windowDetails.Length; i++)
            {
                action(windowDetails[i]);
            }
        }

        public void Clear()
        {
            _windowDetails.Clear();
        }
    }
}
