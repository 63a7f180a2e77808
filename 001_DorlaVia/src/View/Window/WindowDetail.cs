/*
 * Tracks a single window instance: it loads the prefab from Resources and binds the
 * BaseWindowController on the root. It also holds lifecycle state, focus, the result and one-shot
 * callbacks. Setting State mirrors the value to the controller, invokes OnStateChange, and fires
 * and then clears OnOpened or OnClosing when those states are entered. A close request from the
 * controller's signal stores the result, appends the caller's callback, and rebroadcasts the
 * request through the static WindowCloseRequest signal. DispatchOnClosed later delivers the result
 * once. Recycle resets everything for reuse, while Clear drops only the scene references and the
 * state.
 */
using System;

using DorlaVia.View.Behaviour;
using DorlaVia.View.Window.Behaviour;

using strange.extensions.signal.impl;

using UnityEngine;

namespace DorlaVia.View.Window
{
    [Serializable]
    public class WindowDetail
    {
        public enum WindowState
        {
            Undefined,
            Closed,
            Opening,
            Opened,
            Closing,
            Pooled,
            /// <summary>
            /// OPEN is an alias with the same value as Opened, so a comparison against either name
            /// matches.
            /// </summary>
            OPEN = Opened
        }

        /// <summary>
        /// This signal is shared by all instances, and subscribers receive the requesting detail
        /// and whether the close should be immediate.
        /// </summary>
        internal static Signal<WindowDetail, bool> WindowCloseRequest = new Signal<WindowDetail, bool>();

        /// <summary>
        /// A counter shared by all instances that is incremented on each successful load, so the
        /// first loaded window gets ID 1. A UniqueID of 0 means the detail was never loaded or has
        /// been recycled.
        /// </summary>
        private static int _lastUniqueId = default;

        // callbacks
        public System.Action<WindowReturnData> OnClosing { get; set; }
        public System.Action<WindowReturnData> OnClosed { get; set; }
        public System.Action<WindowDetail>     OnOpened { get; set; }

        public System.Action<WindowDetail> OnStateChange { get; set; }

        // instance specific
        public BaseWindowController        WindowController { get => _windowController;
            // The setter goes through SetController, so the close-request listener moves along
            // with the controller.
            internal set                   { SetController(value); } }

        internal GameObject                RootGameObject;
        internal RectTransform             RootRectTransform;
        private BaseWindowController       _windowController;
        public WindowReturnData            WindowReturnData;
        public int                         UniqueID { get; private set; }
        public WindowDefinition            WindowDefinition;

        private bool        _hasFocus;
        public bool HasFocus { get => _hasFocus;
            internal set {
                _hasFocus = value;
                // Focus is pushed only to the current controller, and SetController does not copy
                // it to a controller assigned later.
                if (_windowController != null)
                {
                    _windowController.HasFocus = _hasFocus;
                }
            } }

        private WindowState _state;

        public WindowState State
        {
            get => _state;
            set
            {
                // if state is not changing, just return doing nothing
                if (_state == value)
                {
                    // Setting the same state again returns early, so no callbacks fire and the
                    // controller is not touched.
                    return;
                }

                _state = value;
                
                // update windowController state if applicable
                if (_windowController != null)
                {
                    // The controller is updated before any callback runs, so handlers see the two
                    // states already in agreement.
                    _windowController.State = _state;
                }
                
                // call any other once off callbacks
                OnStateChange?.Invoke(this);
                
                // clear events we are done with if applicable
                if (_state == WindowState.Closed
                    || _state == WindowState.Pooled)
                {
                    // Entering Closed does not invoke OnClosed, and that callback is delivered
                    // separately by DispatchOnClosed.
                    OnStateChange = null;
                }
                else if (_state == WindowState.Opened)
                {
                    OnOpened?.Invoke(this);
                    // Clearing after the call means that re-entering Opened later does not repeat
                    // the callback.
                    OnOpened = null;
                }
                else if (_state == WindowState.Closing)
                {
                    // Receives WindowReturnData as it currently stands, which is null if no result
                    // has been set yet.
                    OnClosing?.Invoke(WindowReturnData);
                    OnClosing = null;
                }
            }
        }

        
        
        internal bool LoadWindow(WindowDefinition windowDefinition, Transform parent)
        {
            // The `as` cast yields null both for a missing path and for an asset that is not a
            // GameObject.
            var loadedPrefab = Resources.Load(windowDefinition.ResourcePath) as GameObject;
            if (loadedPrefab == null)
            {
                Debug.LogErrorFormat("[WindowDetail] \"{0}\" at \"{1}\" Is not a valid path!", windowDefinition.ID, windowDefinition.ResourcePath);
                return false;
            }

            if (loadedPrefab.activeSelf)
            {
                // Deactivating the loaded prefab makes the instantiated copy start inactive.
                loadedPrefab.SetActive(false);
            }

            // Passing false for worldPositionStays keeps the prefab's local layout under the new
            // parent.
            RootGameObject    = UnityEngine.GameObject.Instantiate(loadedPrefab, parent, false);
            RootRectTransform = RootGameObject.GetComponent<RectTransform>();
            // The controller is looked up on the root object only, and assigning it here
            // subscribes to its close requests.
            WindowController  = RootRectTransform.GetComponent<BaseWindowController>();

            // if no controller loaded; clear refs
            if (WindowController == null)
            {
                Debug.LogErrorFormat("[WindowDetail] \"{0}\" at \"{1}\" does not contain WindowController - window will not load!", windowDefinition.ID, windowDefinition.ResourcePath);
                RootGameObject            = null;
                RootRectTransform         = null;
                return false;
            }

            // Both the counter and this ID get the incremented value, so a counter of 4 gives this
            // window ID 5. A failed load leaves the counter unchanged.
            UniqueID = _lastUniqueId = _lastUniqueId + 1;
            WindowDefinition = windowDefinition;
            WindowController.UniqueWindowID = UniqueID;
            // Windows using Hide pooling are activated straight after loading, while Deactivate
            // windows stay inactive until OpenBehavior activates them.
            if (WindowDefinition.PoolingBehaviour == WindowHidingBehaviour.Hide && RootGameObject.activeSelf == false)
            {
                RootGameObject.SetActive(true);
            }
            
            return true;
        }
        
        /// <summary>
        /// Does nothing without a controller. Any pooling value other than Hide or Deactivate
        /// throws ArgumentException before OnWindowClosed is reached, and exceptions here are not
        /// caught.
        /// </summary>
        public void ClosedBehavior(bool onPreload)
        {
            if (WindowController != null)
            {
                if (WindowDefinition.PoolingBehaviour == WindowHidingBehaviour.Hide)
                {
                    WindowController.HideWindowInternal();
                }
                else if (WindowDefinition.PoolingBehaviour == WindowHidingBehaviour.Deactivate)
                {
                    WindowController.DeactivateWindow();
                }
                else
                {
                    throw new ArgumentException();
                }

                WindowController.OnWindowClosed(onPreload);
            }
        }

        /// <summary>
        /// Mirrors ClosedBehavior. Any exception, including the one for an unhandled pooling value,
        /// is logged with the window ID and passed to WindowManager.DispatchException instead of
        /// propagating.
        /// </summary>
        public void OpenBehavior()
        {
            try
            {
                if (WindowController != null)
                {
                    if (WindowDefinition.PoolingBehaviour == WindowHidingBehaviour.Hide)
                    {
                        WindowController.ShowWindowInternal();
                    }
                    else if (WindowDefinition.PoolingBehaviour == WindowHidingBehaviour.Deactivate)
                    {
                        WindowController.ActivateWindow();
                    }
                    else
                    {
                        throw new ArgumentException();
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat(
                    "[WindowManager] ERROR caught in window {0} in method 'WindowDetail.OpenBehavior': {1}\n{2}",
                    WindowDefinition.ID, e.Message, e.StackTrace);
                WindowManager.DispatchException(e);
            }
        }
        
        /// <summary>
        /// Assigning null to WindowController unsubscribes from the old controller, and because
        /// that runs first, the later HasFocus = false reaches no controller. The state is written
        /// to the field directly, so no callbacks fire. The method returns this so calls can be
        /// chained.
        /// </summary>
        public WindowDetail Recycle()
        {
            OnClosing                 = null;
            OnClosed                  = null;
            OnOpened                  = null;
            OnStateChange             = null;
            RootRectTransform         = null;
            WindowReturnData          = null;
            RootGameObject            = null;
            WindowController          = null;
            HasFocus                  = false;
            UniqueID                  = default;
            WindowDefinition          = null;
            _state                     = WindowState.Undefined;
            return this;
        }

        /// <summary>
        /// Unlike Recycle, this keeps the callbacks, UniqueID, WindowDefinition, return data and
        /// focus. It only drops the scene references and sets the state to Undefined without firing
        /// callbacks.
        /// </summary>
        public WindowDetail Clear()
        {
            RootRectTransform         = null;
            RootGameObject            = null;
            WindowController          = null;
            _state                     = WindowState.Undefined;
            return this;
        }

        /// <summary>
        /// used to set window result, useful for stacking windowing
        /// </summary>
        internal void SetWindowResult(object result)
        {
            // Replaces any earlier result, so the latest close request wins.
            WindowReturnData = new WindowReturnData(WindowDefinition, UniqueID, result);
        }

        /// <summary>
        /// If no result was set, OnClosed receives data with a null Result. Listeners are called
        /// once and then cleared, and the stored return data is discarded even when there are no
        /// listeners.
        /// </summary>
        internal void DispatchOnClosed()
        {
            if (OnClosed != null)
            {
                if (WindowReturnData == null)
                {
                    WindowReturnData = new WindowReturnData(WindowDefinition, UniqueID, null);
                }
                OnClosed(WindowReturnData);
                OnClosed = null;
            }

            WindowReturnData = null;
        }

        private void SetController(BaseWindowController controller)
        {
            // Returning early when the same controller is assigned again prevents the listener
            // from being subscribed twice.
            if (_windowController == controller)
            {
                return;
            }

            if (_windowController != null)
            {
                _windowController.OnCloseRequestSignal.RemoveListener(OnCloseRequest);
            }

            _windowController = controller;
            if (_windowController != null)
            {
                _windowController.OnCloseRequestSignal.AddListener(OnCloseRequest);
            }
        }
        
        private void OnCloseRequest(bool immediately, object result, Action<WindowReturnData> onClosedCallback)
        {
            // set result
            SetWindowResult(result);

            if (onClosedCallback != null)
            {
                // Callbacks are appended with +=, so repeated close requests before
                // DispatchOnClosed accumulate every callback.
                OnClosed += onClosedCallback;
            }

            // The request is dispatched only after the result and callback are stored, so a
            // subscriber that closes synchronously sees both.
            WindowCloseRequest.Dispatch(this, immediately);
        }
    }
}
