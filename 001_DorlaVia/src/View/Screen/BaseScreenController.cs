using System.Collections;
using DorlaVia.View.Behaviour;
using UnityEngine;

namespace DorlaVia.View.Screen
{
    /// <summary>
    /// Keeps three separate flags: active, occluded and focused. A screen is only shown when it is
    /// active and not occluded.
    /// </summary>
    public class BaseScreenController : BaseParentViewBehaviour, IScreenController, IRootParentBehaviour, IBackKeyHandler
    {
        [Header("Occlusion Settings")]
        public ScreenOcclusionMode OcclusionMode;
        private bool _isOccluded;

        public bool IsOccluded =>_isOccluded;

        private bool _hasFocus;
        public bool HasFocus => _hasFocus;

        private bool _isActive;
        public bool IsActive => _isActive;

        /// <summary>
        /// Ensures OnScreenReady runs once per opening. OnScreenClosing resets it.
        /// </summary>
        private bool _firstFocus;

        /// <summary>
        /// only for internal use.
        /// </summary>
        /// <param name="occluded"></param>
        internal void SetOccluded(bool occluded)
        {
            // no changes made.
            if (occluded == _isOccluded)
            {
                return;
            }

            // the screen was occluded!
            if (OcclusionMode == ScreenOcclusionMode.Hide)
            {
                // screen no longer visible and removed from screen.
                if (occluded)
                {
                    // it was originally active, hiding internally.
                    if (_isActive)
                    {
                        HideScreenInternal();
                    }
                }
                else
                {
                    if (_isActive)
                    {
                        ShowScreenInternal();
                    }
                }
            }

            // The flag is set after the show or hide, so it still holds the old value while those
            // run.
            _isOccluded = occluded;

            OnScreenOccludedChange(_isOccluded);
        }

        public virtual void OnScreenOccludedChange(bool occluded)
        {

        }

        internal void SetFocus(bool focus)
        {
            if (focus != _hasFocus)
            {
                _hasFocus = focus;
                OnScreenFocusChange(_hasFocus);

                // The first time the screen gains focus after opening, OnScreenReady is called as
                // well.
                if (_hasFocus && !_firstFocus)
                {
                    _firstFocus = true;
                    OnScreenReady();
                }
            }
        }

        public virtual void OnScreenFocusChange(bool hasFocus)
        {

        }
        /// <summary>
        ///     only usable for internal purposes.
        /// </summary>
        /// <param name="active"></param>
        internal void SetActive(bool active)
        {
            if (active == _isActive)
            {
                return;
            }

            if (active)
            {
                // A screen occluded in Hide mode is marked active without being shown. It appears
                // later, when SetOccluded(false) runs.
                if (!_isActive && (!_isOccluded || OcclusionMode != ScreenOcclusionMode.Hide))
                {
                    ShowScreenInternal();
                }
            }
            else
            {
                // The screen is only hidden if it is currently visible, so one that was already
                // hidden by occlusion is not hidden a second time.
                if (_isActive && IsVisible)
                {
                    HideScreenInternal();
                }
            }

            _isActive = active;

            OnScreenActiveChange(_isActive);
        }

        public virtual void OnScreenActiveChange(bool active)
        {
        }

        /// <summary>
        /// Forces the active flag to true so that SetActive(false) does not return early. A
        /// preloaded screen is hidden this way.
        /// </summary>
        internal void HideScreenAfterPreload()
        {
            _isActive = true;
            SetActive(false);
        }


        /// <summary>
        /// The screen's own hook runs first, then the show goes out to the linked view behaviours.
        /// </summary>
        private void ShowScreenInternal()
        {
            ShowScreen();
            OnShowView(this);
        }
        protected virtual void ShowScreen()
        {

        }

        private void HideScreenInternal()
        {
            HideScreen();
            OnHideView(this);
        }

        protected virtual void HideScreen()
        {

        }

        /// <summary>
        /// This is called by the screen manager before the view is rendered
        /// Unity Method: Start
        /// </summary>
        public virtual IEnumerator InitializeScreen()
        {
            yield break;
        }

        /// <summary>
        /// This is called by the screen manager with the screen parameters
        /// </summary>
        /// <param name="list">Screen parameters</param>
        public virtual void PrepareScreen(params object[] list)
        {
            
        }

        /// <summary>
        /// This is called by the screen manager after the view is created.
        /// </summary>
        public virtual void OnScreenOpened()
        {
        }

        /// <summary>
        /// Called by ScreenManager shortly after screen has been opened/shown,
        /// and has finished its entry animations, notifying scripts that it
        /// has finished opening and is 'ready'
        /// </summary>
        public virtual void OnScreenReady()
        {
            
        }

        /// <summary>
        /// This is called by the screen manager after the closing the screen.
        /// </summary>
        public virtual void OnScreenClosing()
        {
            // Resets the flag so that reopening the screen fires OnScreenReady again.
            _firstFocus = false;
        }

        /// <summary>
        /// This is called by the screen manager before destroying the Screen view.
        /// </summary>
        public virtual void OnScreenWillDestroy()
        {

        }

        public virtual void HandleBackKeyPress()
        {
            Debug.LogWarningFormat("[{0}] Unhandled Back Key Press!", GetType().Name);
        }
    }
}
