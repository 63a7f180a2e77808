/*
 * Opens, closes, pools and preloads UI windows placed under the MainUI transform, and reports
 * their lifecycle through signals. Start builds the detail pool, the window storage and the event
 * hierarchy, and it must run before any open, close or preload call, because those calls use the
 * objects it creates. Opening takes a Pooled detail from storage or loads a new one. It then
 * attaches the detail to the parent's event chain and sibling order, adds it to OpenedWindows,
 * prepares it, and moves it from Opening to Opened through the controller's completion callback.
 * Closing sets Closing, and once the controller reports completion, CleanupClosedWindow either
 * keeps the detail Pooled or destroys its window and returns the detail to the pool. Focus follows
 * the topmost eligible child of MainUI, while occlusion walks OpenedWindows from newest to oldest
 * and can switch off BottomUI's canvas.
 */
using DorlaVia.Utils;
using DorlaVia.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DorlaVia.View.Window.DataStructures;
using strange.extensions.signal.impl;

namespace DorlaVia.View.Window
{
    public class WindowManager : Singleton<WindowManager>, IWindowManager
    {
        public static string WindowLayerName = "WindowLayer";

        [Header("Settings")]
        public bool ShowWindowBehaviourLogs = true;
        public bool ErrorsOnMissingBehaviours = true;

        [Header("Window Caching")]
        public bool PreloadEnabled = true;
        /// <summary>
        /// Start reads this once, and PreloadInCoroutine then chooses between the frame-spread
        /// coroutine and the blocking loop.
        /// </summary>
        public bool PreloadWindowsOnStart = true;        
        public bool TurnOffBlurredBackgrounds = false;
        public bool PreloadInCoroutine = false;

        [Space(10)]
        public RectTransform TopUI;
        /// <summary>
        /// Parent of every window root. Its child order is the draw order, and both focus and
        /// GetTopWindow scan it from the last child downward.
        /// </summary>
        public RectTransform MainUI;
        /// <summary>
        /// Start gives this a Canvas, and UpdateOcclusionStates turns that canvas off while the
        /// view is occluded.
        /// </summary>
        public RectTransform BottomUI;

        /// <summary>
        /// Windows are listed in the order they were opened, which can differ from MainUI sibling
        /// order for child windows. Entries are added before preparation, are still present while
        /// Closing, and are removed on a failed open or during cleanup.
        /// </summary>
        [Space(10)]
        public List<WindowDetail> OpenedWindows = new List<WindowDetail>(4);

        /// <summary>
        /// Backing field for WindowDetailInFocus. It is changed by UpdateFocus and cleared by
        /// DestroyManager.
        /// </summary>
        [SerializeField]
        private WindowDetail _windowDetailInFocus;

        [Header("Window Linking")]
        public string PathToPrefabsPrefix = "Windows/";
        /// <summary>
        /// Searched linearly by ID, so the first definition with a matching ID wins and duplicates
        /// later in the list are never found by ID. The list order is also the preload order.
        /// </summary>
        public List<WindowDefinition> WindowDefinitions = new List<WindowDefinition>();

        /// <summary>
        /// Holds every loaded detail, pooled or in use, and OpenWindowInternal looks here for a
        /// Pooled instance before loading a new one. It is null before Start and after
        /// DestroyManager.
        /// </summary>
        private WindowsStorage _allWindows;

        /// <summary>
        /// Only affects the bottom canvas; ViewOccluded and its signal are updated either way.
        /// </summary>
        public bool HideBottomUIWhenOccluded = true;
        [Header("Occlusion")]
        private bool _viewOccluded;

        private const string Prefix = "DorlaVia_Window_";
        private const string PreloadTurnedOnName = "PreloadTurnedOn";

        /// <summary>
        /// Set while the preload coroutine runs, so that a second async request queues its callback
        /// instead of starting another coroutine.
        /// </summary>
        private bool _windowsPreloadInProgress;

        private Canvas _bottomCanvas;

        /// <summary>
        /// Carries Opening, Open, Closing, Closed and AllClosed events; AllClosed is sent with a
        /// null detail.
        /// </summary>
        private Signal<WindowEventType, WindowDetail> _windowEventSignal = new Signal<WindowEventType, WindowDetail>();
        private Signal<bool> _onViewOcclusionChangeSignal = new Signal<bool>();

        /// <summary>
        /// Dispatched in Start after setup and before any preloading begins.
        /// </summary>
        public readonly Signal OnManagerInitializedSignal = new Signal();
        /// <summary>
        /// Dispatched when either preload path finishes.
        /// </summary>
        public readonly Signal OnWindowsPreloadedSignal = new Signal();

        [Header("ViewEvents")]
        private EventBehaviour _mainLayerViewEvents;
        private EventBehaviour _rootLayerViewEvents;

        /// <summary>
        /// Recycles WindowDetail objects: a detail whose window was destroyed goes back here and
        /// can be handed out by LoadWindow for another definition.
        /// </summary>
        private WindowDetailPool _windowDetailPool;

        /// <summary>
        /// Protected, so the class cannot be constructed with new from outside its class hierarchy.
        /// </summary>
        protected WindowManager()
        {
        }

        /// <summary>
        /// Set to true by either preload path. Once it is true, later preload requests return at
        /// once, and the async variant still invokes its finished callback.
        /// </summary>
        public bool WindowsPreloadDone { get; private set;}

        public EventBehaviour RootViewEventBehaviour { get { return _rootLayerViewEvents; } }
        public WindowDetail WindowDetailInFocus { get { return _windowDetailInFocus; } private set { _windowDetailInFocus = value;} }
        /// <summary>
        /// The signal fires only when the value actually changes, so repeated occlusion passes with
        /// the same result stay silent.
        /// </summary>
        public bool ViewOccluded { get { return _viewOccluded; } private set 
            {
                if (_viewOccluded == value)
                {
                    return;
                }
                _viewOccluded = value;
                OnViewOcclusionChangeSignal.Dispatch(_viewOccluded);
            } 
        }

        /// <summary>
        /// Stored in PlayerPrefs under "DorlaVia_Window_PreloadTurnedOn". A missing key reads as 1,
        /// so preloading is on until the player turns it off. PreloadEnabled and this flag must
        /// both be true for windows to be preloaded or kept pooled after closing.
        /// </summary>
        public static bool PreloadUserTurnedOn
        {
            get { return PlayerPrefs.GetInt(Prefix + PreloadTurnedOnName, 1) == 1; }
            set { PlayerPrefs.SetInt(Prefix + PreloadTurnedOnName, value ? 1 : 0); }
        }

        public Signal<WindowEventType, WindowDetail> OnWindowEventSignal { get { return _windowEventSignal;} }
        public Signal<bool> OnViewOcclusionChangeSignal { get { return _onViewOcclusionChangeSignal;} }

        /// <summary>
        /// Consulted only while _onWindowError is null. Reading OnWindowError creates that signal,
        /// and from then on errors are dispatched and never rethrown.
        /// </summary>
        public static bool RethrowErrorInWindows = false;
        private static Signal<Exception> _onWindowError;
        /// <summary>
        /// Created lazily on first read, so merely accessing this property changes how
        /// DispatchException behaves.
        /// </summary>
        public static Signal<Exception> OnWindowError
        {
            get
            {
                if (_onWindowError == null)
                {
                    _onWindowError = new Signal<Exception>();
                }
                return _onWindowError;
            }
        }

        // for exception handling - returns whether the callback handled the error or not
        public static bool DispatchException(Exception exception)
        {
            // A return of true means the signal exists, not that any listener ran. With no signal
            // and the rethrow flag off, the method returns false and the caller continues with its
            // own cleanup.
            if (_onWindowError != null)
            {
                _onWindowError.Dispatch(exception);
                return true;
            }
            else if (RethrowErrorInWindows)
            {
                throw exception;
            }

            return false;
        }
        
        protected virtual void Start()
        {
            // The pool and storage are created here rather than in a field initializer, so every
            // method that touches them depends on Start having run.
            _windowDetailPool = new WindowDetailPool();
            _windowDetailPool.InitWindowDetailsPool(5);

            _allWindows = new WindowsStorage();

            // Builds the event chain root → MainUI layer. Root windows are later attached under
            // the MainUI layer, and child windows under their parent window's controller.
            _mainLayerViewEvents = MainUI.GetOrAddComponent<EventBehaviour>();
            _rootLayerViewEvents = this.GetOrAddComponent<EventBehaviour>();
            _rootLayerViewEvents.AddChildBehaviour(_mainLayerViewEvents);

            _bottomCanvas = BottomUI.GetOrAddComponent<Canvas>();

            // Lets any WindowDetail request its own closing. The request is routed to the
            // by-detail close methods, which refuse details that are not in OpenedWindows.
            WindowDetail.WindowCloseRequest.AddListener(OnWindowCloseRequest);

            // Listeners run while WindowsPreloadDone is still false, because preloading only
            // starts below.
            OnManagerInitializedSignal.Dispatch();

            if (PreloadWindowsOnStart)
            {
                if (PreloadInCoroutine)
                {
                    PreloadWindowsAsync();
                }
                else
                {
                    PreloadWindows();
                }
            }
        }


        public static WindowDetail GetParentWindowDetail(GameObject gameObject)
        {
            // GetComponentInParent also checks the object itself. The result is the controller's
            // opened detail, which can be null even when a controller is found.
            var parent = gameObject.GetComponentInParent<BaseWindowController>();
            if (parent != null)
            {
                return parent.GetOpenedWindowDetail();
            }

            return null;
        }

        public WindowDefinition GetWindowDefinitionFromID(string ID)
        {
            int count = WindowDefinitions.Count;
            for (int i = 0; i < count; i++)
            {
                var windowDefinition = WindowDefinitions[i];
                // Exact string comparison; a null ID matches only a definition whose ID is null.
                if (windowDefinition.ID == ID)
                {
                    return windowDefinition;
                }
            }

            return null;
        }

        /// <summary>
        /// Root overloads pass a null parent, so the window becomes the last sibling of MainUI and
        /// draws above all others.
        /// </summary>
        public WindowDetail OpenWindowOnRoot(WindowDefinition windowDefinition, object context = null, 
            Action<WindowReturnData> onClosedCallback = null, Action<WindowDetail> onOpenedCallback = null)
        {
            if (windowDefinition == null)
            {
                Debug.LogError("[WindowManager] OpenWindow - parameter windowDefinition is null!");
                return null;
            }

            return OpenWindowInternal(windowDefinition, null, context, onClosedCallback, onOpenedCallback);
        }

        public WindowDetail OpenWindowOnRoot(string ID, object context = null,
            Action<WindowReturnData> onClosedCallback = null, Action<WindowDetail> onOpenedCallback = null)
        {
            var definition = GetWindowDefinitionFromID(ID);
            if (definition == null)
            {
                Debug.LogErrorFormat(this, "[WindowManager] WindowDefinition with ID {0} not found!", ID);
                return null;
            }

            return OpenWindowInternal(definition, null, context, onClosedCallback, onOpenedCallback);
        }

        /// <summary>
        /// The parent must be non-null. Its UniqueWindowID is looked up in OpenedWindows, and if
        /// that parent is not listed as opened the lookup yields null and the window opens on the
        /// root instead.
        /// </summary>
        public WindowDetail OpenWindow(WindowDefinition windowDefinition, BaseWindowController parent, object context = null, 
            Action<WindowReturnData> onClosedCallback = null,
            Action<WindowDetail> onOpenedCallback = null)
        {
            if (windowDefinition == null)
            {
                Debug.LogError("[WindowManager] OpenWindow - parameter windowDefinition is null!");
                return null;
            }

            var parentWindowDetail = GetOpenedWindow(parent.UniqueWindowID);
            return OpenWindowInternal(windowDefinition, parentWindowDetail, context, onClosedCallback, onOpenedCallback);
        }

        public WindowDetail OpenWindow(string ID, BaseWindowController parent, object context = null, 
            Action<WindowReturnData> onClosedCallback = null,
            Action<WindowDetail> onOpenedCallback = null)
        {
            // The parent lookup happens before the definition check and has the same root fallback
            // as the overload above.
            var parentWindowDetail = GetOpenedWindow(parent.UniqueWindowID);
            var definition = GetWindowDefinitionFromID(ID);
            if (definition == null)
            {
                Debug.LogErrorFormat(this, "[WindowManager] WindowDefinition with ID {0} not found!", ID);
                return null;
            }

            return OpenWindowInternal(definition, parentWindowDetail, context, onClosedCallback, onOpenedCallback);
        }

        /// <summary>
        /// The given parent detail is used as is and is not checked against OpenedWindows.
        /// </summary>
        public WindowDetail OpenWindow(string ID, WindowDetail parent, object context = null,
            Action<WindowReturnData> onClosedCallback = null,
            Action<WindowDetail> onOpenedCallback = null)
        {
            var definition = GetWindowDefinitionFromID(ID);
            if (definition == null)
            {
                Debug.LogErrorFormat(this, "[WindowManager] WindowDefinition with ID {0} not found!", ID);
                return null;
            }
    
            return OpenWindowInternal(definition, parent, context, onClosedCallback, onOpenedCallback);
        }

        public WindowDetail OpenWindow(WindowDefinition windowDefinition, WindowDetail parent, object context = null, 
            Action<WindowReturnData> onClosedCallback = null,
            Action<WindowDetail> onOpenedCallback = null)
        {
            if (windowDefinition == null)
            {
                Debug.LogError("[WindowManager] OpenWindow - parameter windowDefinition is null!");
                return null;
            }

            return OpenWindowInternal(windowDefinition, parent, context, onClosedCallback, onOpenedCallback);
        }

        private WindowDetail OpenWindowInternal(WindowDefinition windowDefinition, WindowDetail parent = null, object context = null, 
            Action<WindowReturnData> onClosedCallback = null, Action<WindowDetail> onOpenedCallback = null)
        {
            // A Pooled instance of this definition is reused when storage has one. Otherwise
            // LoadWindow builds a fresh one and registers it in storage.
            WindowDetail windowDetail = _allWindows.GetWindowDetail(windowDefinition, WindowDetail.WindowState.Pooled);
            if (windowDetail == null)
            {
                windowDetail = LoadWindow(windowDefinition);
                if (windowDetail == null)
                {
                    Debug.LogWarningFormat(this, "[WindowManager] Unable to load window with ID '{0}'!", windowDefinition.ID);
                    return null;
                }
            }

            // Callbacks are attached with +=. ClearWindow resets both to null if opening fails
            // below.
            windowDetail.OnOpened += onOpenedCallback;
            windowDetail.OnClosed += onClosedCallback;

            BaseWindowController windowController = windowDetail.WindowController;
            // Called before the window joins the view hierarchy and OpenedWindows.
            windowController.WindowWillOpen(windowDefinition.PoolingBehaviour);

            // Attachment and listing happen before PrepareToOpenWindow, so preparation code can
            // already find this window through GetOpenedWindow and through its parent's event
            // chain.
            AddWindowToParentView(windowDetail, parent);
            OpenedWindows.Add(windowDetail);

            // prepare window
            try
            {
                // If this throws, ClearWindow undoes the attachment and listing and null is
                // returned. The detail stays in _allWindows with its state unchanged.
                windowController.PrepareToOpenWindow(context);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat(this, "[WindowManager] ERROR caught in window {0} in method 'PrepareToOpenWindow': {1}\n{2}",
                windowDefinition.ID, e.Message, e.StackTrace);
                DispatchException(e);

                ClearWindow(windowDetail);
                return null;  
            }


            // open window
            windowDetail.State = WindowDetail.WindowState.Opening;
            _windowEventSignal.Dispatch(WindowEventType.Opening, windowDetail);

            // Focus is updated after the state becomes Opening, because UpdateFocus only considers
            // Opening or Opened windows, so the new window can take focus at once. SinceOpening
            // occlusion counts Opening for the same reason.
            UpdateFocus();

            if (windowDetail.WindowController.WindowOccludesView == WindowOccludingView.SinceOpening)
            {
                UpdateOcclusionStates();
            }            

            try
            {
                // On failure the window is detached as after a preparation error. Its state stays
                // Opening and no Closed event is dispatched for it.
                windowDetail.OpenBehavior();
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat(this, "[WindowManager] ERROR caught in window {0} in method 'windowDetail.OpenBehavior': {1}\n{2}",
                windowDefinition.ID, e.Message, e.StackTrace);
                DispatchException(e);

                ClearWindow(windowDetail);
                return null;
            }
            
            // Opened state and the Open event come only when the controller invokes this callback.
            // The detail is returned whether or not that has happened yet.
            windowController.WindowOpeningHandler(
                () =>
                {
                    OnWindowOpened(windowDetail);
                }
            );

            return windowDetail;
        }

        /// <summary>
        /// Undoes what OpenWindowInternal did to the view and to OpenedWindows without destroying
        /// the window or changing its state. It is used only when opening throws.
        /// </summary>
        private void ClearWindow(WindowDetail windowDetail)
        {
            windowDetail.OnOpened = null;
            windowDetail.OnClosed = null;
            RemoveWindowFromParentView(windowDetail);
            OpenedWindows.Remove(windowDetail);
        }

        public bool IsWindowPreloaded(WindowDefinition windowDefinition)
        {
            return GetPreloadedWindow(windowDefinition) != null;
        }

        protected WindowDetail GetPreloadedWindow(WindowDefinition windowDefinition)
        {
            // Keeps this lookup usable before Start, when storage does not exist yet.
            if (_allWindows == null)
            {
                return null;
            }
            return _allWindows.GetWindowDetail(windowDefinition, WindowDetail.WindowState.Pooled);
        }

        public bool IsWindowOpened(WindowDetail windowDetail)
        {
            // Opened here means listed in OpenedWindows, which includes windows still Opening or
            // already Closing.
            return OpenedWindows.Contains(windowDetail);
        }

        public bool IsWindowOpened(WindowDefinition windowDefinition)
        {
            return GetOpenedWindow(windowDefinition) != null;
        }

        /// <summary>
        /// When several instances share an ID, the earliest opened one is returned, since the list
        /// is in opening order.
        /// </summary>
        public WindowDetail GetOpenedWindow(string windowID)
        {
            int windowsCount = OpenedWindows.Count;
            for (int i = 0; i < windowsCount; i++)
            {
                WindowDetail windowDetail = OpenedWindows[i];
                if (windowDetail.WindowDefinition.ID == windowID)
                {
                    return windowDetail;
                }
            }

            return null;
        }
        public WindowDetail GetOpenedWindow(WindowDefinition windowDefinition)
        {
            int windowsCount = OpenedWindows.Count;
            for (int i = 0; i < windowsCount; i++)
            {
                WindowDetail windowDetail = OpenedWindows[i];
                // Compared by reference, so only this exact definition object matches.
                if (windowDetail.WindowDefinition == windowDefinition)
                {
                    return windowDetail;
                }
            }

            return null;
        }

        public WindowDetail GetTopWindow(string[] windowsToIgnore)
        {
            // Scans MainUI children from last (drawn on top) to first, skipping inactive objects
            // and roots without an opened detail. Unlike UpdateFocus, this does not check state,
            // so a Closing window can still be returned.
            for (int i = MainUI.childCount - 1; i >= 0; i--)
            {
                Transform child = MainUI.GetChild(i);
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }

                // GetComponent looks only on the child itself, so a window's controller has to sit
                // on its root object to be found here.
                BaseWindowController windowController = child.GetComponent<BaseWindowController>();
                if (windowController == null)
                    continue;

                var windowDetail = windowController.GetOpenedWindowDetail();
                if (windowDetail == null)
                {
                    continue;
                }

                // A null ignore list accepts the first candidate found; otherwise IDs are matched
                // exactly.
                if (windowsToIgnore == null || Array.IndexOf(windowsToIgnore, windowDetail.WindowDefinition.ID) == -1)
                {
                    return windowDetail;
                }
            }
            return null;
        }

        private void OnWindowCloseRequest(WindowDetail windowDetail, bool closeImmediately)
        {
            // Immediate requests skip the controller's closing handler, while normal requests go
            // through the animated path and may be refused while Opening.
            if (closeImmediately)
            {
                CloseWindowImmediately(windowDetail);
            }
            else
            {
                CloseWindow(windowDetail);
            }
        }

        /// <summary>
        /// A result is stored only when it is non-null, so passing null keeps any result set
        /// earlier. The earliest opened instance with this ID is the one closed.
        /// </summary>
        public bool CloseWindow(string windowID, object result = null)
        {
            WindowDetail windowDetail = GetOpenedWindow(windowID);
            if (windowDetail == null)
            {
                Debug.LogErrorFormat(this, "[WindowManager] Can't close window with ID '{0}', not found in open windows.", windowID);
                return false;
            }

            if (result != null)
            {
                windowDetail.SetWindowResult(result);
            }

            return CloseWindowInternal(windowDetail);
        } 

        public bool CloseWindow(WindowDefinition windowDefinition, object result = null)
        {
            var windowDetail = GetOpenedWindow(windowDefinition);
            if (windowDetail == null)
            {
                Debug.LogErrorFormat(this, "[WindowManager] Can't close window with ID '{0}', not found in open windows.", windowDefinition.ID);
                return false;
            }

            if (result != null)
            {
                windowDetail.SetWindowResult(result);
            }

            return CloseWindowInternal(windowDetail);
        }

        /// <summary>
        /// The detail must be in OpenedWindows; otherwise an error is logged and false is returned
        /// without touching the window.
        /// </summary>
        public bool CloseWindow(WindowDetail windowDetail, object result = null)
        {
            if (!IsWindowOpened(windowDetail))
            {
                Debug.LogErrorFormat(
                    this,
                    "[WindowManager] Can't close window '{0}' (UID:{1}), not found in open windows.",
                    windowDetail.WindowDefinition.ID,
                    windowDetail.UniqueID
                );
                return false;
            }
            if (result != null)
            {
                windowDetail.SetWindowResult(result);
            }

            return CloseWindowInternal(windowDetail);
        }

        /// <summary>
        /// The immediate variants take no result argument, so only a result set earlier on the
        /// detail survives.
        /// </summary>
        public bool CloseWindowImmediately(string windowID)
        {
            WindowDetail windowDetail = GetOpenedWindow(windowID);

            if (windowDetail == null)
            {
                Debug.LogErrorFormat(this, "[WindowManager] Can't close window with ID '{0}', not found in open windows.", windowID);
                return false;
            }

            return CloseWindowImmediatelyInternal(windowDetail);
        }

        public bool CloseWindowImmediately(WindowDefinition windowDefinition)
        {
            WindowDetail windowDetail = GetOpenedWindow(windowDefinition);
            if (windowDetail == null)
            {
                Debug.LogErrorFormat(this, "[WindowManager] Can't close window with ID '{0}', not found in open windows.", windowDefinition.ID);
                return false;
            }

            return CloseWindowImmediatelyInternal(windowDetail);
        }

        public bool CloseWindowImmediately(WindowDetail windowDetail)
        {
            if (!IsWindowOpened(windowDetail))
            {
                Debug.LogErrorFormat(
                    this,
                    "[WindowManager] Can't close window '{0}' (UID:{1}), not found in open windows.",
                    windowDetail.WindowDefinition.ID,
                    windowDetail.UniqueID
                );
                return false;
            }

            return CloseWindowImmediatelyInternal(windowDetail);
        }

        public void CloseAllWindows()
        {
            // Works on a snapshot because cleanup removes entries from OpenedWindows. It goes
            // newest first, and windows still Opening or already Closing are refused by
            // CloseWindowInternal and stay open.
            List<WindowDetail> windowsToClose = new List<WindowDetail>(OpenedWindows);
            for (int i = windowsToClose.Count - 1; i >= 0; i--)
            {
                CloseWindow(windowsToClose[i]);
            }
        }

        public void CloseAllWindowsImmediately()
        {
            // Uses a snapshot for the same reason as CloseAllWindows, but windows in Opening state
            // are not refused here.
            List<WindowDetail> windowsToClose = new List<WindowDetail>(OpenedWindows);
            for (int i = windowsToClose.Count - 1; i >= 0; i--)
            {
                CloseWindowImmediately(windowsToClose[i]);
            }
        }

        public WindowDetail GetOpenedWindow(int windowUniqueID)
        {
            // Matches on UniqueID and returns null when no opened window has it.
            return OpenedWindows.Find(openedWindow => openedWindow.UniqueID == windowUniqueID);
        }

        public void DestroyManager()
        {
            // Every stored window is destroyed, pooled ones included. After this the manager
            // cannot open, close or preload windows, because storage, lists, signals and layers
            // are all null.
            _allWindows.RunOnAllWindowDetails(DestroyWindow);
            _allWindows.Clear();
            _allWindows = null;

            // WindowCloseRequest is reached through the type, so it outlives this manager. The
            // listener must be removed, or requests would keep calling into a torn-down instance.
            WindowDetail.WindowCloseRequest.RemoveListener(OnWindowCloseRequest);

            _windowDetailInFocus = null;
            OpenedWindows = null;
            WindowDefinitions = null;

            _rootLayerViewEvents.RemoveFromParent();
            _rootLayerViewEvents = null;
            _mainLayerViewEvents.RemoveFromParent();
            _mainLayerViewEvents = null;

            _windowEventSignal.RemoveListenerAll();
            _windowEventSignal = null;
            _onViewOcclusionChangeSignal.RemoveListenerAll();
            _onViewOcclusionChangeSignal = null;

            TopUI = null;
            MainUI = null;
            BottomUI = null;

            _bottomCanvas = null;

            _windowDetailPool = null;
        }


        private WindowDetail LoadWindow(WindowDefinition windowDefinition)
        {
            // The pooled detail builds the window under MainUI. On success it is registered in
            // storage. On failure it goes straight back to the pool and null is returned.
            WindowDetail windowDetail = _windowDetailPool.GetWindowDetailFromPool();

            if (windowDetail.LoadWindow(windowDefinition, MainUI))
            {
                _allWindows.AddWindowDetail(windowDetail);
            }
            else //loading fails
            {
                _windowDetailPool.AddWindowDetailToPool(windowDetail);
                windowDetail = null;
            }

            return windowDetail;
        }

        private WindowDetail PreloadWindow(WindowDefinition windowDefinition)
        {
            // The window is loaded and put straight into Pooled state with its closed behaviour
            // run. It is never added to OpenedWindows and waits in storage for OpenWindowInternal
            // to reuse it. No check for an existing pooled copy is made here; PreloadWindowOnce
            // adds that check.
            WindowDetail windowDetail = LoadWindow(windowDefinition);
            if (windowDetail != null)
            {
                windowDetail.State = WindowDetail.WindowState.Pooled;
                windowDetail.ClosedBehavior(true);
            }

            return windowDetail;
        }

        public WindowDetail PreloadWindowOnce(WindowDefinition windowDefinition)
        {
            WindowDetail alreadyLoadedWindow = GetPreloadedWindow(windowDefinition);
            if (null == alreadyLoadedWindow)
            {
                return PreloadWindow(windowDefinition);
            }
            return alreadyLoadedWindow;
        }

        /// <summary>
        /// Loads every Preload definition within a single call and frame. Both switches must be on,
        /// and WindowsPreloadDone prevents a second pass.
        /// </summary>
        public void PreloadWindows()
        {
            if (!PreloadEnabled)
            {
                return;
            }
            
            if (!PreloadUserTurnedOn)
            {
                // do not execute preloading.
                return;
            }

            if (WindowsPreloadDone)
            {
                return;
            }

            int windowsCount = WindowDefinitions.Count;
            int loadCount = 0;
            for (int i = 0; i < windowsCount; i++)
            {
                WindowDefinition windowDefinition = WindowDefinitions[i];

                // Only Preload definitions are loaded up front. LoadAndStore windows become pooled
                // only after their first close, in CleanupClosedWindow.
                if (windowDefinition.PreloadSetting == WindowPreloadSetting.Preload)
                {
                    PreloadWindow(windowDefinition);
                    loadCount++;
                }
            }

            WindowsPreloadDone = true;
            OnWindowsPreloadedSignal.Dispatch();
        }

        /// <summary>
        /// Each early exit still invokes onFinishedCallback synchronously. A request made while a
        /// run is in progress queues its finished callback with AddOnce, and its progress callback
        /// is not used.
        /// </summary>
        public void PreloadWindowsAsync(Action onFinishedCallback = null, Action<float> onProgressCallback = null)
        {
            if (!PreloadEnabled)
            {
                onFinishedCallback?.Invoke();
                return;
            }

            if (!PreloadUserTurnedOn)
            {
                // do not execute preloading.
                onFinishedCallback?.Invoke();
                return;
            }

            if (WindowsPreloadDone)
            {
                onFinishedCallback?.Invoke();
                return;
            }

            if (_windowsPreloadInProgress)
            {
                if (onFinishedCallback != null)
                {
                    OnWindowsPreloadedSignal.AddOnce(onFinishedCallback);
                }
                return;
            }

            _windowsPreloadInProgress = true;
            StartCoroutine(PreloadWindowsAsyncInternal(onFinishedCallback, onProgressCallback));
        }


        private IEnumerator PreloadWindowsAsyncInternal(Action onFinishedCallback = null, Action<float> onProgressCallback = null)
        {
            // Counted only when a progress callback exists. It is a float so the division yields a
            // fraction: the second of four preload windows reports 2 / 4 = 0.5, and the last
            // report is 1.
            float loadCount = 0;
            if (onProgressCallback != null)
            {
                int windowsCounts = WindowDefinitions.Count;
                for (int i = 0; i < windowsCounts; i++)
                {
                    if (WindowDefinitions[i].PreloadSetting == WindowPreloadSetting.Preload)
                    {
                        loadCount++;
                    }
                }
            }

            int preloadedWindows = 0;

            int windowsCount = WindowDefinitions.Count;
            for (int i = 0; i < windowsCount; i++)
            {
                WindowDefinition windowDefinition = WindowDefinitions[i];

                if (windowDefinition.PreloadSetting == WindowPreloadSetting.Preload)
                {
                    PreloadWindow(windowDefinition);
                    preloadedWindows++;

                    if (onProgressCallback != null)
                    {
                        onProgressCallback(preloadedWindows / loadCount);
                    }              

                    // will spread the load through more frames, but not there are not visible transition in frames, everything is immediate
                    // using the nullobject to skip only few frames
                    yield return null;
                }
            }
            // The flag, reset and signal come after the final yield, so callbacks queued through
            // AddOnce run before this caller's own onFinishedCallback.
            WindowsPreloadDone = true;
            _windowsPreloadInProgress = false;
            OnWindowsPreloadedSignal.Dispatch();

            onFinishedCallback?.Invoke();
        }


        private void UpdateFocus()
        {
            // Focus goes to the topmost active MainUI child whose controller has an opened detail
            // in Opening or Opened state. Closing windows are skipped, so focus falls through to
            // the next one below.
            int numOfOpenedWindows = MainUI.childCount;
            if (numOfOpenedWindows <= 0)
            {
                return;
            }
            
            for (int index = numOfOpenedWindows - 1; index >= 0; index --)
            {

                Transform childTransform = MainUI.GetChild(index);
                if (!childTransform.gameObject.activeSelf)
                {
                    continue;
                }

                BaseWindowController windowController = childTransform.GetComponent<BaseWindowController>();
                if (windowController == null || windowController.GetOpenedWindowDetail() == null)
                {
                    continue;
                }

                WindowDetail windowDetailOnTop = windowController.GetOpenedWindowDetail();
                var state = windowDetailOnTop.State;
                bool windowIsOpenOrUnderwayToOpen = (state == WindowDetail.WindowState.Opened || state == WindowDetail.WindowState.Opening);
                if (!windowIsOpenOrUnderwayToOpen)
                {
                    continue;
                }
                // HasFocus is left untouched when the focused detail is already the top one.
                if (windowDetailOnTop != WindowDetailInFocus)
                {
                    if (WindowDetailInFocus != null)
                    {
                        WindowDetailInFocus.HasFocus = false;
                    }
                    // these two must be in this order, so that when I query in callback, top window is already correct
                    WindowDetailInFocus = windowDetailOnTop;
                    windowDetailOnTop.HasFocus = true;
                }
                return;
            }

            // there is still previous open window
            if (WindowDetailInFocus != null)
            {
                // Reached when no eligible window remains, such as after the last window closes,
                // so the stale focus is dropped.
                WindowDetailInFocus.HasFocus = false;
                WindowDetailInFocus = null;
            }
        }

        /// <summary>
        /// Walks OpenedWindows from newest to oldest, and the first window that occludes marks
        /// every older window as occluded. Example: with A, B, C opened in that order, C set to Off
        /// and B set to SinceOpened in Opened state, C and B end unoccluded, A ends occluded, and
        /// ViewOccluded becomes true.
        /// </summary>
        private void UpdateOcclusionStates()
        {
            // With no children under MainUI, ViewOccluded and the bottom canvas keep their
            // previous values.
            if (MainUI == null || MainUI.childCount == 0)
            {
                return;
            }

            bool occluding = false;
            for (int i = OpenedWindows.Count - 1; i >= 0; i--)
            {
                WindowDetail windowDetail = OpenedWindows[i];

                if (occluding)
                {
                    windowDetail.WindowController.IsOccluded = true;
                    continue;
                }

                windowDetail.WindowController.IsOccluded = false;

                if (windowDetail.WindowController.WindowOccludesView == WindowOccludingView.Off)
                {
                    continue;
                }
                
                if (windowDetail.WindowController.WindowOccludesView == WindowOccludingView.SinceOpening)
                {
                    // SinceOpening also counts Opening, so such a window occludes before the
                    // controller reports it opened. Neither mode counts Closing.
                    occluding = windowDetail.State == WindowDetail.WindowState.Opening || windowDetail.State == WindowDetail.WindowState.Opened;
                } else if (windowDetail.WindowController.WindowOccludesView == WindowOccludingView.SinceOpened)
                {
                    occluding = windowDetail.State == WindowDetail.WindowState.Opened;
                }
            }

            ViewOccluded = occluding;
            if (HideBottomUIWhenOccluded)
            {
                // _bottomCanvas is created in Start; when the flag is off, the canvas is left as
                // it is.
                _bottomCanvas.enabled = !occluding;
            }
        }

        private bool CloseWindowInternal(WindowDetail windowDetail)
        {
            // Windows already Closing or still Opening are refused with false. A window in any
            // other state continues into closing.
            if (windowDetail.State == WindowDetail.WindowState.Closing)
            {
                Debug.LogWarningFormat(this, "[WindowManager] Window '{0}' (UID:{1}) is already being closed!",
                    windowDetail.WindowDefinition.ID, windowDetail.UniqueID);
                return false;
            }
            else if (windowDetail.State == WindowDetail.WindowState.Opening)
            {
                Debug.LogWarningFormat(this, "[WindowManager] Window '{0}' (UID:{1}) is already being opened!",
                    windowDetail.WindowDefinition.ID, windowDetail.UniqueID);
                return false;
            }
            else if (windowDetail.State == WindowDetail.WindowState.Closed)
            {
                Debug.LogWarningFormat(this, "[WindowManager] Window '{0}' (UID:{1}) is already closed!",
                    windowDetail.WindowDefinition.ID, windowDetail.UniqueID);
                    // continue, even when already closed we have to ensure all callbacks are correctly removed from window and parent referenced is removed, etc.
            }

            // Until the controller invokes the closing callback, the window stays in OpenedWindows
            // in Closing state and keeps focus.
            windowDetail.State = WindowDetail.WindowState.Closing;
            _windowEventSignal.Dispatch(WindowEventType.Closing, windowDetail);

            // Recomputed now because a Closing window no longer occludes under either mode, which
            // can re-enable the bottom canvas before cleanup.
            UpdateOcclusionStates();

            windowDetail.WindowController.WindowClosingHandler(() =>
            {
                CleanupClosedWindow(windowDetail);
            });

            return true;
        }

        private bool CloseWindowImmediatelyInternal(WindowDetail windowDetail)
        {
            // Child windows are closed through their controllers first, then this window finishes.
            // Unlike the animated path, this one accepts windows in Opening state.
            var childBehaviours = windowDetail.WindowController.ChildEventBehaviors;
            if (childBehaviours != null && childBehaviours.Count > 0)
            {
                int childCount = childBehaviours.Count;
                for (int i = 0; i < childCount; i++)
                {
                    var childBehaviour = childBehaviours[i];
                    if (childBehaviour is BaseWindowController)
                    {
                        ((BaseWindowController)childBehaviour).CloseWindowImmediately();
                    }
                }
            }

            // If a normal close is already running, the controller is asked to end it instead of
            // starting a second closing sequence.
            if (windowDetail.State == WindowDetail.WindowState.Closing)
            {
                windowDetail.WindowController.EndClosingInProgress();
            }
            else
            {
                windowDetail.State = WindowDetail.WindowState.Closing;
                _windowEventSignal.Dispatch(WindowEventType.Closing, windowDetail);


                UpdateOcclusionStates();

                windowDetail.WindowController.WindowClosingImmediatelyHandler(() =>
                {
                    CleanupClosedWindow(windowDetail);
                });
            }

            return true;
        }
        
        /// <summary>
        /// Root windows become the last sibling of MainUI, so they draw above every other window. A
        /// child window is placed directly above the last window descending from its parent, so it
        /// draws above its parent and earlier children. A child can therefore sit below windows
        /// opened later on the root.
        /// </summary>
        private void AddWindowToParentView(WindowDetail windowDetail, WindowDetail parent)
        {
            // The window joins the MainUI layer's event chain, and moving it to the last sibling
            // puts it on top of the draw order.
            if (parent == null) // root window, no parent - child of mainui, topmost window
            {
                _mainLayerViewEvents.AddChildBehaviour(windowDetail.WindowController);
                windowDetail.RootRectTransform.SetAsLastSibling();
            }
            else // is a child of some other window!
            {
                BaseWindowController lastBehaviour = parent.WindowController;
                BaseWindowController nextBehaviours;
                // Follows the last child window at each level, so lastBehaviour ends at the
                // deepest, latest descendant of the parent.
                while ((nextBehaviours = lastBehaviour.GetLastChildBehaviourOfType<BaseWindowController>()) !=null)
                {
                    lastBehaviour = nextBehaviours;
                }
                // event propagation child-parent
                parent.WindowController.AddChildBehaviour(windowDetail.WindowController);

                // order right after the parent's last descendant window
                int targetIndex = lastBehaviour.transform.GetSiblingIndex();
                // Compensates for the shift caused by moving this transform. Example: the
                // descendant is at 4 and this window at 7, so the target becomes 5, just after it.
                // If this window were at 1, removing it would shift the descendant to 3, so index
                // 4 already lands right after it.
                if (windowDetail.RootRectTransform.GetSiblingIndex() > targetIndex)
                {
                    targetIndex++;
                }
                windowDetail.RootRectTransform.SetSiblingIndex(targetIndex);
            }
        }

        private void RemoveWindowFromParentView(WindowDetail windowDetail)
        {
            windowDetail.WindowController.RemoveFromParent();
        }
        
        /// <summary>
        /// Runs from the controller's opening callback. SinceOpening windows already updated
        /// occlusion when opening began, so only SinceOpened windows need it now.
        /// </summary>
        private void OnWindowOpened(WindowDetail windowDetail)
        {
            windowDetail.State = WindowDetail.WindowState.Opened;
            _windowEventSignal.Dispatch(WindowEventType.Open, windowDetail);

            if (windowDetail.WindowController.WindowOccludesView == WindowOccludingView.SinceOpened)
            {
                UpdateOcclusionStates();
            }
        }

        private void CleanupClosedWindow(WindowDetail windowDetail)
        {
            windowDetail.ClosedBehavior(false);

            // The window is detached and unlisted before focus is recomputed; it would be skipped
            // anyway, since its state is still Closing.
            RemoveWindowFromParentView(windowDetail);

            OpenedWindows.Remove(windowDetail);
            
            UpdateFocus();

            // Preload and LoadAndStore windows stay Pooled only when both PreloadEnabled and
            // PreloadUserTurnedOn are true; every other combination ends Closed. Example: a
            // LoadAndStore window with the user flag off ends Closed and is destroyed below.
            if (windowDetail.WindowDefinition.PreloadSetting == WindowPreloadSetting.LoadAndStore ||
                windowDetail.WindowDefinition.PreloadSetting == WindowPreloadSetting.Preload)
            {
                if (!PreloadEnabled)
                {
                    windowDetail.State = WindowDetail.WindowState.Closed;
                    // in close window method we set pooled state for window detail, as we want its content preloaded even though
                    // preloading methods above are not called, we need to set appropriate state
                }
                else if (!PreloadUserTurnedOn)
                {
                    windowDetail.State = WindowDetail.WindowState.Closed;
                } else
                {
                    windowDetail.State = WindowDetail.WindowState.Pooled;
                }
            } else
            {
                windowDetail.State = WindowDetail.WindowState.Closed;
            }

            // Runs after the final state is set, so this window no longer counts toward occlusion.
            UpdateOcclusionStates();

            if (windowDetail.State == WindowDetail.WindowState.Closed)
            {
                // A Closed window is removed from storage and its GameObject is destroyed, so a
                // later open has to load it again.
                windowDetail.WindowController.OnWindowWillBeDestroyed();
                _allWindows.RemoveWindowDetail(windowDetail);
                Destroy(windowDetail.RootGameObject);
                windowDetail.Clear();
            }
            // Listeners receive the detail after its final state is set, so they can tell Pooled
            // from Closed.
            _windowEventSignal.Dispatch(WindowEventType.Closed, windowDetail);

            // AllClosed follows the Closed event of the last listed window.
            if (OpenedWindows.Count == 0)
            {
                _windowEventSignal.Dispatch(WindowEventType.AllClosed, null);
            }

            windowDetail.DispatchOnClosed();

            // The detail returns to the pool only at the very end, after the events and
            // DispatchOnClosed, so it cannot be handed to another window while those callbacks
            // run.
            if (windowDetail.State == WindowDetail.WindowState.Closed)
            {
                _windowDetailPool.AddWindowDetailToPool(windowDetail);
            }
        }

        /// <summary>
        /// Used by DestroyManager for each stored detail. Undefined details are skipped; opened
        /// ones are closed immediately through their controller, then the GameObject is destroyed
        /// and the detail recycled.
        /// </summary>
        private void DestroyWindow(WindowDetail windowDetail)
        {
            if (windowDetail.State != WindowDetail.WindowState.Undefined)
            {
                if (windowDetail.State == WindowDetail.WindowState.Opened)
                {
                    windowDetail.WindowController.CloseWindowImmediately();
                }
                Destroy(windowDetail.RootGameObject);

                windowDetail.Recycle();
            }
        }
    }
}
