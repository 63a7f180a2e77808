using System;
using DorlaVia.ExtensionMethods;
using DorlaVia.View.Behaviour;
using DorlaVia.View.Window.Animation;
using DorlaVia.View.Window.Behaviour;
using strange.extensions.signal.impl;
using UnityEngine;

namespace DorlaVia.View.Window
{
    /// <summary>
    /// Base of every window: the component at the root of a window prefab. The WindowManager
    /// prepares it with the caller's context, shows it, runs its open animation and later its close
    /// animation, and keeps its state, focus and occlusion up to date. A window asks to be closed
    /// through OnCloseRequestSignal (CloseWindow), and its linked view behaviours are shown and
    /// hidden with it. The open and close animations come from an AWindowAnimationController on the
    /// same object; without one the window opens and closes at once.
    /// </summary>
    public abstract class BaseWindowController : BaseParentViewBehaviour, IBackKeyHandler
    {
        /// <summary>
        /// From which stage this window covers the views below it; Never (Off) leaves them visible.
        /// </summary>
        [Header("Window")]
        public WindowOccludingView WindowOccludesView;

        /// <summary>
        /// With this set, the back key closes the window without a result.
        /// </summary>
        public bool CloseWindowOnBackPress = true;

        /// <summary>
        /// The window's own time scale: waits measured in window time (real time times this
        /// scale) run slower with a smaller value and stop at 0.
        /// </summary>
        public float WindowTimeScale = 1f;

        /// <summary>
        /// Params: close immediately, result, callback added to the window's closed callbacks. The
        /// window's WindowDetail listens to it and hands the request to the WindowManager.
        /// </summary>
        public readonly Signal<bool, object, Action<WindowReturnData>> OnCloseRequestSignal = new Signal<bool, object, Action<WindowReturnData>>();

        private readonly Signal _onWindowClosedSignal = new Signal();

        private WindowDetail.WindowState _state;
        private bool _hasFocus;

        private AWindowAnimationController _animationController;
        private CanvasGroup _canvasGroup;

        /// <summary>
        /// The manager's callbacks for the opening and the closing that are under way; each is run
        /// once, when its animation ends.
        /// </summary>
        private Action _openingFinishedCallback;
        private Action _closingFinishedCallback;

        /// <summary>
        /// Dispatched each time the window has closed.
        /// </summary>
        public Signal OnWindowClosedSignal { get { return _onWindowClosedSignal; } }

        /// <summary>
        /// Given by the window's WindowDetail when the instance is loaded.
        /// </summary>
        public int UniqueWindowID { get; internal set; }

        public WindowDetail.WindowState State
        {
            get { return _state; }
            internal set
            {
                _state = value;
                OnWindowStateChange();
            }
        }

        public bool HasFocus
        {
            get { return _hasFocus; }
            internal set
            {
                if (_hasFocus == value)
                {
                    return;
                }
                _hasFocus = value;
                OnWindowStateChange();
            }
        }

        /// <summary>
        /// True while a window opened later covers this one.
        /// </summary>
        public bool IsOccluded { get; internal set; }

        private AWindowAnimationController AnimationController
        {
            get
            {
                if (_animationController == null)
                {
                    _animationController = GetComponent<AWindowAnimationController>();
                }
                return _animationController;
            }
        }

        /// <summary>
        /// The detail of this window while the WindowManager holds it open, else null.
        /// </summary>
        public WindowDetail GetOpenedWindowDetail()
        {
            return WindowManager.Instance.GetOpenedWindow(UniqueWindowID);
        }

        public void CloseWindow()
        {
            CloseWindow(null, null);
        }

        public void CloseWindow(object result)
        {
            CloseWindow(result, null);
        }

        /// <summary>
        /// onClosedCallback gets the window's return data once the window has closed.
        /// </summary>
        public void CloseWindow(object result, Action<WindowReturnData> onClosedCallback)
        {
            OnCloseRequestSignal.Dispatch(false, result, onClosedCallback);
        }

        /// <summary>
        /// Closes without the close animation.
        /// </summary>
        public void CloseWindowImmediately()
        {
            OnCloseRequestSignal.Dispatch(true, null, null);
        }

        /// <summary>
        /// Called with the caller's context before the window is shown.
        /// </summary>
        public virtual void PrepareToOpenWindow(object context)
        {
        }

        /// <summary>
        /// Called once the open animation has ended and the window is Opened.
        /// </summary>
        public virtual void OnWindowOpened()
        {
        }

        /// <summary>
        /// Called after the window was hidden or deactivated; onPreload is true when it was only
        /// preloaded into the pool.
        /// </summary>
        public virtual void OnWindowClosed(bool onPreload)
        {
            _onWindowClosedSignal.Dispatch();
        }

        /// <summary>
        /// Called whenever the state or the focus of the window changes.
        /// </summary>
        public virtual void OnWindowStateChange()
        {
        }

        /// <summary>
        /// Called before a closed window is destroyed.
        /// </summary>
        public virtual void OnWindowWillBeDestroyed()
        {
        }

        public virtual void HandleBackKeyPress()
        {
            if (CloseWindowOnBackPress)
            {
                CloseWindow();
            }
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        /// <summary>
        /// Called when the window is shown, before its linked view behaviours are shown.
        /// </summary>
        protected virtual void ShowWindow()
        {
        }

        /// <summary>
        /// Called when the window is hidden, before its linked view behaviours are hidden.
        /// </summary>
        protected virtual void HideWindow()
        {
        }

        protected virtual void OnShow()
        {
        }

        protected virtual void OnHide()
        {
        }

        /// <summary>
        /// A window pooled by deactivating is switched on before it is prepared, so that its Awake
        /// and OnEnable have run when PrepareToOpenWindow is called.
        /// </summary>
        internal void WindowWillOpen(WindowHidingBehaviour hidingBehaviour)
        {
            if (hidingBehaviour == WindowHidingBehaviour.Deactivate && !gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Shows a window that stays active while pooled: its canvas group is made visible and
        /// interactive again.
        /// </summary>
        internal void ShowWindowInternal()
        {
            if (_canvasGroup == null)
            {
                _canvasGroup = this.GetOrAddComponent<CanvasGroup>();
            }
            _canvasGroup.alpha = 1f;
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;

            ShowWindow();
            OnShow();
            OnShowView(this);
        }

        internal void HideWindowInternal()
        {
            HideWindow();
            OnHide();
            OnHideView(this);

            if (_canvasGroup == null)
            {
                _canvasGroup = this.GetOrAddComponent<CanvasGroup>();
            }
            _canvasGroup.alpha = 0f;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
        }

        internal void ActivateWindow()
        {
            gameObject.SetActive(true);
            ShowWindowInternal();
        }

        internal void DeactivateWindow()
        {
            HideWindowInternal();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs the open animation; onWindowOpened is called when it ends, then OnWindowOpened.
        /// </summary>
        internal void WindowOpeningHandler(Action onWindowOpened)
        {
            _openingFinishedCallback = onWindowOpened;

            var animationController = AnimationController;
            if (animationController != null)
            {
                // Every animation controller calls back, also when it has nothing to play.
                animationController.StartOpenAnimation(OnOpeningFinished);
            }
            else
            {
                OnOpeningFinished();
            }
        }

        /// <summary>
        /// Runs the close animation; onWindowClosed is called when it ends.
        /// </summary>
        internal void WindowClosingHandler(Action onWindowClosed)
        {
            _closingFinishedCallback = onWindowClosed;

            var animationController = AnimationController;
            if (animationController != null)
            {
                animationController.StartCloseAnimation(OnClosingFinished);
            }
            else
            {
                OnClosingFinished();
            }
        }

        /// <summary>
        /// Closes without animating. An opening still under way is cut short: its animation is
        /// finished and the window does not report itself opened.
        /// </summary>
        internal void WindowClosingImmediatelyHandler(Action onWindowClosed)
        {
            _openingFinishedCallback = null;

            var animationController = AnimationController;
            if (animationController != null && animationController.IsAnimating)
            {
                animationController.FinishAnimation();
            }

            _closingFinishedCallback = onWindowClosed;
            OnClosingFinished();
        }

        /// <summary>
        /// Ends the close animation under way at once, which completes the close.
        /// </summary>
        internal void EndClosingInProgress()
        {
            var animationController = AnimationController;
            if (animationController != null && animationController.IsAnimating)
            {
                animationController.FinishAnimation();
            }

            // Completes the close here if the animation did not call back.
            OnClosingFinished();
        }

        private void OnOpeningFinished()
        {
            var callback = _openingFinishedCallback;
            if (callback == null)
            {
                return;
            }

            _openingFinishedCallback = null;
            callback();
            OnWindowOpened();
        }

        private void OnClosingFinished()
        {
            var callback = _closingFinishedCallback;
            if (callback == null)
            {
                return;
            }

            _closingFinishedCallback = null;
            callback();
        }
    }
}
