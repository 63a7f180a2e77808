using System;
using System.Collections;
using System.Collections.Generic;
using DorlaVia.Loader;
using DorlaVia.Utils;
using DorlaVia.View.Screen.ScreenTransition;
using DorlaVia.View.Window;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DorlaVia.View.Screen
{
    /// <summary>
    /// Manager for screens (scenes) that loads them one at the time and shows them one by one while unloading old screens.
    /// </summary>
    public class ScreenManager : MonoBehaviour, IHasLoadingCoroutine
    {
        /// <summary>
        /// Optional transition manager that will be used if UseTransitionManager is set to true.
        /// </summary>
        public TransitionManager TransitionManager;

        /// <summary>
        /// If true, default DorlaVia transitions will be used when changing from one view to another.
        /// </summary>
        public bool UseTransitionManager = true;
        
        /// <summary>
        /// Optional windows manager that will route window open events from the currently opened screen.
        /// </summary>
        public WindowManager WindowManager;

        [Header("Preload Settings")] 
        /// <summary>
        /// Defines when the screens preload is performed.
        /// </summary>
        public ScreensPreloadTime PreloadTime = ScreensPreloadTime.OnFirstScreenChange;

        /// <summary>
        /// List of screens and preload behaviours (ScreenPreloadType for each screen).
        /// </summary>
        public List<ScreenPreloadSettings> ScreenPreloadSetting = new List<ScreenPreloadSettings>();

        /// <summary>
        /// Number of update calls that will pass before a newly loaded screen will be turned on.
        /// </summary>
        public int ScreenLoadToShowDelay;
        
        /// <summary>
        /// Get the name of the currently active screen.
        /// </summary>
        public string CurrentScreenID
        {
            // This is null until the first successful screen change and again after
            // DestroyManager.
            get { return _activeScreen != null ? _activeScreen.ScreenName : null; }
        }

        /// <summary>
        /// Get the active screen/scene controller.
        /// </summary>
        public BaseScreenController ActiveSceneController
        {
            get { return _activeScreen == null ? null : _activeScreen.ScreenController; }
        }
        
        /// <summary>
        /// True if all of the screens that needs to be preloaded has been loaded.
        /// </summary>
        public bool Preloaded
        {
            // Setting this to true dispatches the completion signal on every assignment. It only
            // happens when someone has already accessed OnPreloadCompleteSignal.
            get { return _preloaded; }
            private set
            {
                _preloaded = value;
                if (_preloaded && _preloadCompleteSignal != null)
                {
                    _preloadCompleteSignal.Dispatch();
                }
            }
        }

        /// <summary>
        /// Signal that dispatches when screens preload is done.
        /// </summary>
        public Signal OnPreloadCompleteSignal
        {
            get
            {
                // The signal is created lazily. The private setter above only dispatches once this
                // getter has created it.
                if (this._preloadCompleteSignal == null)
                {
                    this._preloadCompleteSignal = new Signal();
                }
                return this._preloadCompleteSignal;
            }
        }

        /// <summary>
        /// Signal that dispatches when screen change starts (either by preload of manual call).
        /// </summary>
        public Signal<BaseScreenController, BaseScreenController> OnScreenStartChangingSignal
        {
            get
            {
                if (this._screenStartChangingSignal == null)
                {
                    this._screenStartChangingSignal = new Signal<BaseScreenController, BaseScreenController>();
                }
                return this._screenStartChangingSignal;
            }
        }

        /// <summary>
        /// Signal that dispatches (as string with screen name) when new screen is opened.
        /// </summary>
        public Signal<string> OnScreenChangedSignal
        {
            get
            {
                if (this._screenChangedSignal == null)
                {
                    this._screenChangedSignal = new Signal<string>();
                }
                return this._screenChangedSignal;
            }
        }

        /// <summary>
        /// Static property getter/setter for turning screen preload off or on.
        /// </summary>
        public static bool PreloadUserTurnedOn
        {
            // The player preference defaults to on. Only a stored value of exactly 1 counts as
            // enabled.
            get { return PlayerPrefs.GetInt(ScreenManager.Prefix + ScreenManager.PreloadTurnedOnName, 1) == 1 ? true : false; }
            set { PlayerPrefs.SetInt(ScreenManager.Prefix + ScreenManager.PreloadTurnedOnName, value ? 1 : 0); }
        }

        /// <summary>
        /// Base Awake Unity callback.
        /// </summary>
        protected void Awake()
        {
            if (this.UseTransitionManager)
            {
                // When transitions are enabled, the singleton replaces any TransitionManager
                // assigned in the Inspector.
                this.TransitionManager = Singleton<TransitionManager>.Instance;
            }

            // Preloading on Awake runs before the Start-based and first-change options. Each
            // timing option starts preloading in only one place.
            if (this.PreloadTime == ScreensPreloadTime.OnAwake)
            {
                this.StartCoroutine(this.PreloadScreensInternal());
            }

            if (this.WindowManager != null)
            {
                // These listeners are only removed in Dispose. A manager destroyed without
                // DestroyManager keeps them attached.
                this.WindowManager.OnWindowEventSignal.AddListener(this.OnWindowEvent);
                this.WindowManager.OnViewOcclusionChangeSignal.AddListener(this.OnViewOcclusionChange);
            }
        }

        /// <summary>
        /// Base Start Unity callback.
        /// </summary>
        protected void Start()
        {
            if (this.PreloadTime == ScreensPreloadTime.OnStart)
            {
                this.StartCoroutine(this.PreloadScreensInternal());
            }
        }

        /// <summary>
        /// Base Update Unity callback.
        /// </summary>
        protected void Update()
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (this._activeScreen != null)
                {
                    BaseScreenController controller = this._activeScreen.ScreenController;
                    if (controller != null)
                    {
                        // The back key goes to the screen only while it has focus. Otherwise it
                        // goes to the window in focus, if there is one.
                        if (controller.HasFocus)
                        {
                            controller.HandleBackKeyPress();
                        }
                        else if (this.WindowManager != null && this.WindowManager.WindowDetailInFocus != null)
                        {
                            this.WindowManager.WindowDetailInFocus.WindowController.HandleBackKeyPress();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loading coroutine of the IHasLoadingCoroutine interface.
        /// </summary>
        public IEnumerator LoadingCoroutine()
        {
            if (this.PreloadTime == ScreensPreloadTime.InLoadingCoroutine)
            {
                yield return this.PreloadScreensInternal();
            }
        }

        /// <summary>
        /// Get loading progress of the IHasLoadingCoroutine interface.
        /// </summary>
        public float GetLoadingProgress()
        {
            if (this.PreloadTime == ScreensPreloadTime.InLoadingCoroutine)
            {
                // Other timings report 1, so the loading coroutine never waits on preloading it
                // does not perform.
                return this._preloadProgress;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Change the screen to the one with specified name.
        /// </summary>
        /// <param name="sceneName">Name of the new screen.</param>
        /// <param name="list">Params that will be sent to the new screen.</param>
        public bool ChangeScreen(string sceneName, params System.Object[] list)
        {
            if (string.IsNullOrEmpty(sceneName))
            {
                Debug.LogError("ScreenManager.ChangeScreen: Screen name is null or empty!");
                return false;
            }
			
            // Only one change can run at a time. A second request is rejected, not queued, and the
            // caller sees false.
            if (!this._changingState)
            {
                this._changingState = true;
                this.StartCoroutine(this.DoChangeScreen(sceneName, this.ScreenLoadToShowDelay, list));
                return true;
            }

            Debug.LogWarningFormat("ScreenManager: Trying to change screen to [{0}] while the screen is already being changed to [{1}]", sceneName, this._nextScreenName);
            return false;
        }

        /// <summary>
        /// Starts preload of the screen scenes as defined by the preload setting.
        /// </summary>
        /// <param name="onPreloadResult">Callback that will be called when preloading is complete.</param>
        public void PreloadScreens(Action<bool> onPreloadResult)
        {
            if (this.PreloadTime == ScreensPreloadTime.Manual)
            {
                // This only works in Manual mode. In any other mode the callback reports false at
                // once, because preloading is triggered elsewhere.
                this.StartCoroutine(this.PreloadScreensInternal(onPreloadResult));
            }
            else
            {
                onPreloadResult?.Invoke(false);
            }
        }
        
        /// <summary>
        /// Unloads all screens of the manager.
        /// </summary>
        public void UnloadManager(Action callbackOnComplete)
        {
            this.UnloadAllScreens(callbackOnComplete);
        }

        /// <summary>
        /// Destroys the manager - disposes and unloads everything.
        /// </summary>
        /// <param name="callbackOnComplete">Callback that gets called when destroying process is complete.</param>
        public void DestroyManager(Action callbackOnComplete)
        {
            // Listeners and signals are removed before unloading starts, so no screen events reach
            // subscribers during shutdown.
            this.Dispose();
            this.UnloadManager(() =>
            {
                this._screenDetails = null;
                callbackOnComplete?.Invoke();
            });
        }

        /// <summary>
        /// Properly dispose/destroy manager - remove delegates...
        /// </summary>
        private void Dispose()
        {
            if (this.WindowManager != null)
            {
                this.WindowManager.OnWindowEventSignal.RemoveListener(this.OnWindowEvent);
                this.WindowManager.OnViewOcclusionChangeSignal.RemoveListener(this.OnViewOcclusionChange);
            }

            this.TransitionManager = null;
            this.WindowManager = null;
            this._preloaded = false;
            this._activeScreen = null;
            this._oldScreen = null;
            this._nextScreenName = null;
            if (this._screenChangedSignal != null)
            {
                this._screenChangedSignal.RemoveListenerAll();
                this._screenChangedSignal = null;
            }
            if (this._preloadCompleteSignal != null)
            {
                this._preloadCompleteSignal.RemoveListenerAll();
                this._preloadCompleteSignal = null;
            }
            if (this._screenStartChangingSignal != null)
            {
                this._screenStartChangingSignal.RemoveListenerAll();
                this._screenStartChangingSignal = null;
            }
        }

        /// <summary>
        /// Unload all loaded screens.
        /// </summary>
        /// <param name="callbackOnComplete">Callback that gets called when unloading process is complete.</param>
        private void UnloadAllScreens(Action callbackOnComplete)
        {
            if (this._screenDetails != null)
            {
                this.UnloadTasksCallback = callbackOnComplete;
                // Start at one so the callback isn't called before all unloads have been started
                this.UnloadTasksToComplete = 1;
                for (int i = 0; i < this._screenDetails.Count; i++)
                {
                    this.UnloadTasksToComplete++;
                    BaseScreenController controller = this._screenDetails[i].ScreenController;
                    if (controller != null)
                    {
                        // Every screen is warned before the forced unload, including screens kept
                        // in memory that would normally only be deactivated.
                        controller.OnScreenWillDestroy();
                    }
                    this._screenDetails[i].DisposeScreen(this, this.OnScreenUnloaded, true);
                }
                
                // This removes the starting count. If every screen has already reported back, this
                // call is what invokes the completion callback.
                this.OnScreenUnloaded(null);
            }
            else
            {
                callbackOnComplete?.Invoke();
            }
        }

        /// <summary>
        /// Callback that gets called when a single screen is unloaded.
        /// </summary>
        /// <param name="screenDetail">Screen that has just been unloaded.</param>
        private void OnScreenUnloaded(ScreenDetail screenDetail)
        {
            if (screenDetail != null)
            {
                screenDetail.Destroy();
            }
            this.UnloadTasksToComplete--;
            // The callback runs once and is then cleared, so any extra OnScreenUnloaded calls
            // cannot fire it a second time.
            if (this.UnloadTasksToComplete == 0 && this.UnloadTasksCallback != null)
            {
                this._screenDetails = new List<ScreenDetail>();
                this.UnloadTasksCallback.Invoke();
                this.UnloadTasksCallback = null;
            }
        }

        /// <summary>
        /// Preload all screens.
        /// </summary>
        /// <param name="onPreloadResult">Callback that gets called when preload is successfully completed.</param>
        private IEnumerator PreloadScreensInternal(Action<bool> onPreloadResult = null)
        {
            if (!PreloadUserTurnedOn)
            {
                Debug.LogWarning("ScreenManager.PreloadScreens() Preload is turned off by user!");
                onPreloadResult?.Invoke(false);
                yield break;
            }
            if (this._preloaded)
            {
                Debug.LogWarning("ScreenManager.PreloadScreens() called again. Preload is already completed!");
                onPreloadResult?.Invoke(false);
                yield break;
            }

            if (this.ScreenPreloadSetting != null && this.ScreenPreloadSetting.Count > 0)
            {
                for (int i = 0; i < this.ScreenPreloadSetting.Count; i++)
                {
                    ScreenPreloadSettings setting = this.ScreenPreloadSetting[i];
                    ScreenDetail screenDetail = new ScreenDetail(setting.ID, setting.PreloadType);
                    // Every configured screen gets a detail, including those not preloaded.
                    // GetScreenDetail can then reuse an entry and its preload type instead of
                    // creating an UnloadOnExit default.
                    this._screenDetails.Add(screenDetail);
                    if (screenDetail.PreloadSetting == ScreenPreloadType.Preload)
                    {
                        screenDetail.PreloadScene(this);
                    }
                }
                
                bool allLoaded;
                do
                {
                    allLoaded = true;
                    float progress = 0;
                    // A loop ends at the first screen still loading, so the sum only covers
                    // screens up to that one. Progress reads lower than it really is while loading
                    // is underway.
                    for (int i = 0; i < this._screenDetails.Count; i++)
                    {
                        ScreenDetail screenDetail = this._screenDetails[i];
                        progress += screenDetail.LoadProgress;
                        // Only Preload screens are waited on. A preloaded screen that fails to
                        // load is never marked loaded, so this loop keeps waiting.
                        if (screenDetail.PreloadSetting == ScreenPreloadType.Preload && !screenDetail.IsLoaded)
                        {
                            allLoaded = false;
                            break;
                        }
                    }

                    // The divisor is the configured count. With 4 screens and progress values
                    // summing to 2, the preload reports 0.5.
                    this._preloadProgress = progress / this.ScreenPreloadSetting.Count;

                    yield return null;
                } while (!allLoaded);

                this._preloadProgress = 1f;
            }

            // This is also reached with an empty settings list, which marks preloading as done
            // straight away.
            this.Preloaded = true;
            onPreloadResult?.Invoke(true);
        }

        /// <summary>
        /// Get ScreenDetail object by name. ScreenDetail object hold information about screen's loading/unloading progress and other information.
        /// </summary>
        /// <param name="screenName">Name of the screen. Is same as the scene name in build settings.</param>
        private ScreenDetail GetScreenDetail(string screenName)
        {
            ScreenDetail result = null;
            for (int i = 0; i < this._screenDetails.Count; i++)
            {
                result = this._screenDetails[i];
                // Screen names are compared exactly and case-sensitively. The first match is used.
                if (result.ScreenName == screenName)
                {
                    break;
                }
                result = null;
            }

            if (result == null)
            {
                // Screens not in the preload settings default to UnloadOnExit and are unloaded
                // when the user leaves them.
                result = new ScreenDetail(screenName, ScreenPreloadType.UnloadOnExit);
                this._screenDetails.Add(result);
            }
            return result;
        }

        /// <summary>
        /// Callback that gets called whenever window open/close event is dispatched.
        /// </summary>
        /// <param name="eventType">Type of the event.</param>
        /// <param name="windowDetail">Data object of the window.</param>
        private void OnWindowEvent(WindowEventType eventType, WindowDetail windowDetail)
        {
            if (this._activeScreen != null)
            {
                BaseScreenController controller = this._activeScreen.ScreenController;
                if (controller != null)
                {
                    if (controller is IWindowManagerUpdateCallback callback)
                    {
                        callback.OnWindowManagerUpdate(eventType, windowDetail);
                    }
                    // Focus changes are skipped during a screen change. DoChangeScreen sets focus
                    // itself at the end, based on which windows are open.
                    if (eventType == WindowEventType.Open && !this._changingState)
                    {
                        controller.SetFocus(false);
                    }
                    if (eventType == WindowEventType.AllClosed && !this._changingState)
                    {
                        controller.SetFocus(true);
                    }
                }
            }
        }

        /// <summary>
        /// Callback that gets called whenever view (screen) occlusion changes. Occlusion occurs when a window is being opened.
        /// </summary>
        /// <param name="occluded">True if the screen is being occluded (window is being opened).</param>
        private void OnViewOcclusionChange(bool occluded)
        {
            // Repeated values are ignored, so a controller only hears about actual occlusion
            // changes.
            if (this._occluded == occluded)
            {
                return;
            }

            this._occluded = occluded;
            
            // During a change, only the flag is recorded. DoChangeScreen applies it to the new
            // screen when the change finishes.
            if (this._activeScreen != null && !this._changingState)
            {
                this._activeScreen.ScreenController.SetOccluded(occluded);
            }
        }

        /// <summary>
        /// Changes screen to the new one with specified name.
        /// </summary>
        /// <param name="sceneName">Name of the new screen.</param>
        /// <param name="loadDelay">Number of update calls that will pass before a newly loaded screen will be turned on.</param>
        /// <param name="paramList">Params that will be sent to the new screen.</param>
        private IEnumerator DoChangeScreen(string sceneName, int loadDelay, params System.Object[] paramList)
        {
            this._nextScreenName = sceneName;
            
            // If startup preload setting is set 
            if (!Preloaded && PreloadTime == ScreensPreloadTime.OnFirstScreenChange)
            {
                // On the first change, preloading finishes before the old screen is told it is
                // closing.
                yield return this.PreloadScreensInternal();
            }
            
            // Preload complete (or it was turned off) -> Continue with changing scene
            if (this.ActiveSceneController != null)
            {
                this.ActiveSceneController.OnScreenClosing();
                if (this._activeScreen != null && this._activeScreen.IsGoingToBeUnloaded(this))
                {
                    // OnScreenWillDestroy is only called when the old screen is about to be
                    // unloaded, not when it is only deactivated.
                    this.ActiveSceneController.OnScreenWillDestroy();
                }
            }
            
            // Notify transition manager that transition will start
            if (this.UseTransitionManager && this.TransitionManager != null)
            {
                string oldScreenName = this._activeScreen == null ? null : this._activeScreen.ScreenName;
                this.TransitionManager.PrepareTransition(oldScreenName, this._nextScreenName);
                if (this._activeScreen != null)
                {
                    // The closing animation only plays when an earlier screen exists. The first
                    // screen starts directly with the overlay.
                    yield return this.TransitionManager.OnOldScreenClosing(this.GetSceneCamera());
                }
                this.TransitionManager.EnableTransitionOverlay();
            }
            
            ScreenDetail _newScreen;
            // Check if changing screen to same screen (for reload)
            if (this._activeScreen != null && this._activeScreen.ScreenName == this._nextScreenName)
            {
                _newScreen = this.GetScreenDetail(this._nextScreenName);
                // Changing to the current screen reloads it, unloading the old copy before the new
                // one loads.
                yield return _newScreen.ReloadScene(this, true);
            }
            else
            {
                _newScreen = this.GetScreenDetail(this._nextScreenName);
                if (!_newScreen.IsLoaded)
                {
                    _newScreen.LoadScreen(this);
                    // LoadError is only set when an unload path fails. A screen missing from the
                    // build keeps LoadScreen retrying, and this wait never ends.
                    while (!_newScreen.IsLoaded && !_newScreen.LoadError)
                    {
                        yield return null;
                    }
                
                    // Wait for given number of updates, to allow scene to initialize every needed thing, since sometimes
                    // the given screen needs to prepare something
                    while (loadDelay > 0)
                    {
                        loadDelay--;
                        yield return null;
                    }
                }
            }
            
            // Screen loading failed (eg. screen scene not found) - cancel
            if (!_newScreen.IsLoaded)
            {
                // An abort leaves the transition overlay on and the old screen closing. Only the
                // change lock is released.
                Debug.LogErrorFormat("ScreenManager: Couldn't load screen [{0}] - screen changing aborted!", _newScreen.ScreenName);
                this._nextScreenName = null;
                this._changingState = false;
                yield break;
            }
            
            // The new screen is turned on before the old one is disposed, so a loaded screen is
            // visible during the swap.
            _newScreen.ScreenController.SetActive(true);
            if (this._activeScreen != null)
            {
                this._activeScreen.ScreenController.SetFocus(false);
            }
            this._oldScreen = this._activeScreen;
            this._activeScreen = _newScreen;
            
            if (this._screenStartChangingSignal != null)
            {
                this._screenStartChangingSignal.Dispatch(this._activeScreen.ScreenController, this._oldScreen == null ? null : this._oldScreen.ScreenController);
            }
            
            // Active scene might differ from this._activeScreen
            if (this._oldScreen != null && this._activeScreen != this._oldScreen)
            {
                if (this.WindowManager != null)
                {
                    this._oldScreen.ScreenController.RemoveChildBehaviour(this.WindowManager.RootViewEventBehaviour);
                }
                this._oldScreen.DisposeScreen(this);
            }
            // Making the new scene active matters because later Instantiate calls, and the
            // lighting, belong to the active scene.
            this._activeScreen.SetAsActiveScreen();

            if (this.WindowManager != null)
            {
                this._activeScreen.ScreenController.AddChildBehaviour(this.WindowManager.RootViewEventBehaviour);
            }
            this._activeScreen.ScreenController.PrepareScreen(paramList);
            
            // Tell transition manager that new scene is loaded and animate it
            if (this.UseTransitionManager && this.TransitionManager != null)
            {
                yield return this.TransitionManager.OnNewScreenLoaded(this.GetSceneCamera());
                // After loading new screen, animate overlay alpha to show the new screen
                yield return this.TransitionManager.Animate(true);
            }
            
            this._nextScreenName = null;
            // The change lock is released before OnScreenOpened, so a screen may start another
            // change from that callback.
            this._changingState = false;
            this._activeScreen.ScreenController.OnScreenOpened();
            if (this.WindowManager != null)
            {
                // Focus is only given when no window is open. Otherwise the AllClosed event
                // restores it later.
                if (this.WindowManager.OpenedWindows.Count == 0)
                {
                    this._activeScreen.ScreenController.SetFocus(true);
                }
            }
            else
            {
                this._activeScreen.ScreenController.SetFocus(true);
            }
            this.OnScreenChangedSignal.Dispatch(sceneName);
            // This applies any occlusion that was recorded while the change was running.
            this._activeScreen.ScreenController.SetOccluded(this._occluded);
        }
        
        /// <summary>
        /// Get the first camera that is not used for transitions (not tagged as "Transition").
        /// </summary>
        /// <returns>Camera instance or null if every camera is tagged as "Transition".</returns>
        private Camera GetSceneCamera()
        {
            for (int i = 0; i < Camera.allCamerasCount; i++)
            {
                Camera cam = Camera.allCameras[i];
                // The first camera without the Transition tag is used. The order follows
                // Camera.allCameras.
                if (!cam.CompareTag("Transition"))
                {
                    return cam;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Flag signals if the preload coroutine has been successfully completed.
        /// </summary>
        private bool _preloaded;
        
        /// <summary>
        /// ScreenDetail of the currently active screen.
        /// </summary>
        private ScreenDetail _activeScreen;

        /// <summary>
        /// ScreenDetail of the old (last) screen.
        /// </summary>
        private ScreenDetail _oldScreen;

        /// <summary>
        /// Name of the next screen that will be loaded.
        /// </summary>
        private string _nextScreenName;
        
        /// <summary>
        /// Progress of the screen preload.
        /// </summary>
        private float _preloadProgress;

        /// <summary>
        /// Screen changing signal.
        /// </summary>
        private Signal<string> _screenChangedSignal;
        
        /// <summary>
        /// Flag signals if the screen is currently being changed.
        /// </summary>
        private bool _changingState;
        
        /// <summary>
        /// Flag signals if current active screen has been occluded by a window.
        /// </summary>
        private bool _occluded;

        /// <summary>
        /// Number of tasks to complete before the unload callback can be called.
        /// </summary>
        private int UnloadTasksToComplete;

        /// <summary>
        /// Callback that will be called when unloading process is completed.
        /// </summary>
        private Action UnloadTasksCallback;
		
        /// <summary>
        /// Preload has finished signal.
        /// </summary>
        private Signal _preloadCompleteSignal;

        /// <summary>
        /// Screen start changing signal.
        /// </summary>
        private Signal<BaseScreenController, BaseScreenController> _screenStartChangingSignal;

        /// <summary>
        /// List of ScreenDetails that hold information about all screens that need to be preloaded.
        /// </summary>
        private List<ScreenDetail> _screenDetails = new List<ScreenDetail>();
        
        //------ CONSTANTS ------//
        
        /// <summary>
        /// Prefix for saving preload turned on setting to PlayerPrefs.
        /// </summary>
        private const string Prefix = "DorlaVia_Screen_";
        
        /// <summary>
        /// Preload turned on (true) / turned off setting to PlayerPrefs (false).
        /// </summary>
        private const string PreloadTurnedOnName = "PreloadTurnedOn";
    }

    /// <summary>
    /// Preload setting for a screen that will set it to preload (async load and keep it in memory) or to unload (after exiting the screen).
    /// </summary>
    [Serializable]
    public class ScreenPreloadSettings
    {
        /// <summary>
        /// Unique name of the screen (same as scene name in build settings).
        /// </summary>
        public string ID;
        
        /// <summary>
        /// Preload setting as ScreenPreloadType.
        /// </summary>
        public ScreenPreloadType PreloadType;
    }
}
