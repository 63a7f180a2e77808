using System;
using System.Collections;
using DorlaVia.EditorUtils.EditorAttributes;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DorlaVia.View.Screen
{
    /// <summary>
    /// Data object that holds information about loading and unloading specific screen (scene).
    /// </summary>
    [Serializable]
    public class ScreenDetail
    {
        /// <summary>
        /// Unique name of the screen (same as scene name in Build Settings)
        /// </summary>
        public string ScreenName;
        
        /// <summary>
        /// Preload setting of the screen
        /// </summary>
        public ScreenPreloadType PreloadSetting;
        
        /// <summary>
        /// Scene object of the loaded screen (only valid when the scene is loaded)
        /// </summary>
        [NonSerialized] public Scene? LoadedScene;
        
        /// <summary>
        /// Flag signals if the screen is fully loaded (including the screen controller setup)
        /// </summary>
        [UnityEngine.SerializeField, DisableInInspector]
        private bool _isLoaded = false;
        
        /// <summary>
        /// Flag signals if the screen has finished loading (but ScreenController setup is still in progress)
        /// </summary>
        [UnityEngine.SerializeField, DisableInInspector]
        private bool _isLoadOperationFinished = false;
        
        /// <summary>
        /// Flag signals if the screen is in process of loading
        /// </summary>
        [UnityEngine.SerializeField, DisableInInspector]
        private bool _isLoading = false;
        
        /// <summary>
        /// Flag signals if the screen is in process of unloading
        /// </summary>
        [UnityEngine.SerializeField, DisableInInspector]
        private bool _isUnloading = false;

        /// <summary>
        /// Load error flag (is set when the scene failed to load).
        /// </summary>
        [UnityEngine.SerializeField, DisableInInspector] 
        private bool _loadError = false;
        
        /// <summary>
        /// Async operation of the loading scene process
        /// </summary>
        private AsyncOperation _loadOperation;
        
        /// <summary>
        /// Async operation of the unloading scene process
        /// </summary>
        private AsyncOperation _unloadOperation;
        
        /// <summary>
        /// All root game objects of the loaded scene
        /// </summary>
        private GameObject[] _rootGameObjects;
        
        /// <summary>
        /// ScreenController of the loaded screen
        /// </summary>
        private BaseScreenController _screenController;
        
        /// <summary>
        /// Coroutine for the scene loading process - ScreenDetail will use it internally for loading and unloading itself
        /// </summary>
        private Coroutine _loadingCoroutine;
        
        /// <summary>
        /// Name of the auto-generated ScreenController GameObject that will be created for every scene that doesn't have a controller GameObject
        /// </summary>
        private const string ScreenControllerGameObjName = "ScreenController";
        
        /// <summary>
        /// Screen setup progress (finished loading screen -> screen controller setup) 
        /// </summary>
        private float _sceneSetupProgress;
        
        /// <summary>
        /// Signal that will be dispatched after the screen has either successfully loaded or failed to load
        /// </summary>
        private Signal<ScreenDetail> _onScreenLoadResultSignal = new Signal<ScreenDetail>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="screenName">Name of the screen.</param>
        /// <param name="preloadSetting">Preload setting of the screen.</param>
        public ScreenDetail(string screenName, ScreenPreloadType preloadSetting)
        {
            this.ScreenName = screenName;
            this.PreloadSetting = preloadSetting;
        }
        
        /// <summary>
        /// Returns true if the screen is currently being loaded
        /// </summary>
        public bool IsLoading
        {
            get { return this._isLoading; }
        }

        /// <summary>
        /// Returns true if the screen is currently being unloaded
        /// </summary>
        public bool IsUnloading
        {
            get { return this._isUnloading; }
        }

        /// <summary>
        /// Returns true if the screen failed to load
        /// </summary>
        public bool LoadError
        {
            get { return this._loadError; }
        }

        /// <summary>
        /// Get value that signals if the screen is fully loaded (including the screen controller setup)
        /// </summary>
        public bool IsLoaded
        {
            get { return this._isLoaded; }
        }
        
        /// <summary>
        /// Get current loading progress (0 - 1)
        /// </summary>
        public float LoadProgress 
        {
            get
            {
                if (this.IsLoaded)
                {
                    return 1f;
                }
                // Scene loading and controller setup each count for half, so a load operation at
                // 0.9 with setup at 0.4 gives (0.9 + 0.4) / 2 = 0.65. The first half never passes
                // 0.9 while Unity's async operation is running, and only becomes 1 once
                // _isLoadOperationFinished is set.
                return (this.LoadOperationProgress + this._sceneSetupProgress)/2f;
            }
        }
        
        /// <summary>
        /// Get current unloading progress (0 - 1)
        /// </summary>
        public float UnloadProgress 
        {
            get
            {
                if (_unloadOperation != null)
                {
                    return _unloadOperation.progress;
                }
                else
                {
                    // With no unload running, a loaded screen reports 0 and anything else reports
                    // 1, so a screen that was never loaded already counts as fully unloaded.
                    return this.IsLoaded ? 0f : 1f;
                }
            }
        }

        /// <summary>
        /// Current screen controller
        /// </summary>
        public BaseScreenController ScreenController
        {
            get { return this._screenController; }
        }

        /// <summary>
        /// Signal that will be dispatched after the screen has either successfully loaded or failed to load
        /// </summary>
        public Signal<ScreenDetail> OnScreenLoadResultSignal
        {
            get { return this._onScreenLoadResultSignal; }
        }

        /// <summary>
        /// Get progress of loading the scene (not including setting up screen controller)
        /// </summary>
        private float LoadOperationProgress
        {
            get
            {
                if (_loadOperation != null)
                {
                    return _loadOperation.progress;
                }
                else
                {
                    // After the load operation is cleared, this flag keeps the scene-load half of
                    // the progress at 1. Nothing here ever resets it to false, so it stays set
                    // across later unloads.
                    return _isLoadOperationFinished ? 1f : 0f;
                }
            }
        }

        /// <summary>
        /// Starts loading screen if it is not already loading or loaded.
        /// </summary>
        /// <param name="screenManager">Screen manager that will be used to start coroutine for screen loading.</param>
        /// <returns>True if screen is already loaded</returns>
        public bool LoadScreen(ScreenManager screenManager)
        {
            // A screen that is already loaded returns true at once, and no load coroutine or
            // result signal is started for it.
            if (this.IsLoaded)
            {
                return true;
            }
            else
            {
                // A second call made while a load is running starts nothing, so only one load
                // coroutine runs at a time. The caller has to watch IsLoaded or LoadError to see
                // the result.
                if (!this.IsLoading)
                {
                    this._loadingCoroutine = screenManager.StartCoroutine(this.LoadScreen());
                }
            }

            return false;
        }
        
        /// <summary>
        /// Starts preload of the scene and hiding it after every thing is ready.
        /// </summary>
        /// <param name="screenManager">Screen manager that will be used to start coroutine for screen loading.</param>
        public void PreloadScene(ScreenManager screenManager)
        {
            // No IsLoading or IsLoaded check is made here. A screen that is already loading is
            // caught inside DoLoadScreen, which logs an error and bails out.
            this._loadingCoroutine = screenManager.StartCoroutine(this.PreloadScene());
        }
        
        /// <summary>
        /// Activate logic scene as active scene for Unity.
        /// </summary>
        /// <returns>Success of setting screen as active screen (screen has to be loaded to do so).</returns>
        public bool SetAsActiveScreen()
        {
            // This fails if the scene is unloaded or was never found. Unity can only make a
            // loaded, valid scene the active scene.
            if (this.LoadedScene == null)
            {
                return false;
            }
            UnityEngine.SceneManagement.SceneManager.SetActiveScene(this.LoadedScene.Value);
            return true;
        }
        
        /// <summary>
        /// Load screen and setup screen controller.
        /// </summary>
        private IEnumerator LoadScreen()
        {
            // The loop repeats while IsLoaded stays false, so a load that fails retries the whole
            // load, and the result signal fires once for every attempt, failures included.
            while (!this.IsLoaded)
            {
                yield return this.DoLoadScreen(this.ScreenName);
                
                // LoadedScene is only set when GetSceneByName returned a valid scene. A null value
                // therefore means the scene is missing from the build settings.
                if (this.LoadedScene != null)
                {
                    this._isLoaded = true;
                }
                this.OnScreenLoadResultSignal.Dispatch(this);
            }
        }

        /// <summary>
        /// Load screen, setup screen controller and turn it off again
        /// </summary>
        private IEnumerator PreloadScene()
        {
            yield return this.DoLoadScreen(this.ScreenName);

            if (this.LoadedScene != null)
            {
                // The controller is hidden before _isLoaded is set. Anything polling IsLoaded
                // therefore never sees a preloaded screen as loaded while it is still visible.
                this._screenController.HideScreenAfterPreload();
                this._isLoaded = true;
            }
            this.OnScreenLoadResultSignal.Dispatch(this);
        }
        
        /// <summary>
        /// Load screen (load Unity scene)
        /// </summary>
        /// <param name="sceneName">Name of the scene to load</param>
        private IEnumerator DoLoadScreen(string sceneName)
        {
            // Both guards end without touching _isLoaded or LoadedScene, so the caller reads the
            // attempt as a failed load.
            if (this._isLoading)
            {
                Debug.LogErrorFormat("[ScreenDetail] Couldn't load scene '{0}' because scene is already currently being loaded.", sceneName);
                this._loadingCoroutine = null;
                yield break;
            }
            if (this._isUnloading)
            {
                Debug.LogErrorFormat("[ScreenDetail] Couldn't load scene '{0}' because scene is currently being unloaded.", sceneName);
                this._loadingCoroutine = null;
                yield break;
            }
            
            // The error flag is cleared before each attempt, so an earlier failure never carries
            // into a new load.
            this._loadError = false;
            this.ScreenName = sceneName;
            this._isLoading = true;
            
            // Low background priority spreads the async load over more frames, which keeps the
            // running screen and its transition animation smoother.
            UnityEngine.Application.backgroundLoadingPriority = ThreadPriority.Low;
            // Additive mode keeps the current screen loaded. The old scene is unloaded separately
            // once the new screen is active.
            this._loadOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(this.ScreenName, LoadSceneMode.Additive);
            if (this._loadOperation == null)
            {
                Debug.LogErrorFormat("[ScreenDetail] Couldn't load scene '{0}' because scene doesn't exist in build settings.", this.ScreenName);
                this._isLoading = false;
                this._isLoaded = false;
                this._loadError = true;
                this.LoadedScene = null;
                this._loadingCoroutine = null;
                yield return null;
                yield break;
            }
            while (!this._loadOperation.isDone)
            {
                yield return null;
            }

            this._loadOperation = null;
            this._isLoadOperationFinished = true;

            Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(this.ScreenName);
            // GetSceneByName returns an invalid scene when nothing with that name was loaded, for
            // example when the scene is missing from the build settings.
            if (scene.IsValid())
            {
                this.LoadedScene = scene;
            }
            else
            {
                Debug.LogErrorFormat("[ScreenDetail] Couldn't load scene '{0}' because scene doesn't exist in build settings.", scene.name);
                // _isLoading is reset here because SetupScreen, which normally clears it, never
                // runs on this path.
                this._isLoading = false;
                this._loadError = true;
                this._isLoaded = false;
                this.LoadedScene = null;
                this._loadingCoroutine = null;
                yield break;
            }
            
            // _loadingCoroutine is only cleared after setup, so DisposeScreen can still stop this
            // coroutine while the controller is being initialised.
            yield return this.SetupScreen(this.LoadedScene.Value);
            this._loadingCoroutine = null;
        }

        /// <summary>
        /// Destroy ScreenDetail object completely
        /// </summary>
        public void Destroy()
        {
            // The signal is set to null after this, so any later Dispatch on the same ScreenDetail
            // would fail. This call has to be the last use of the object.
            if (this._onScreenLoadResultSignal != null)
            {
                this._onScreenLoadResultSignal.RemoveListenerAll();
                this._onScreenLoadResultSignal = null;
            }
        }

        /// <summary>
        /// Dispose screen by either unloading it or only deactivating it if defined so in the preload setting.
        /// </summary>
        /// <param name="screenManager">Screen manager that will be used to start coroutine for screen unloading.</param>
        /// <param name="callback">Callback called when the process is completed.</param>
        /// <param name="forceUnload">If true, screen will be unloaded immediately regardless of everything else.</param>
        public void DisposeScreen(ScreenManager screenManager, Action<ScreenDetail> callback = null, bool forceUnload = false)
        {
            // If scene is not loaded, don't do anything
            if (!this._isLoaded)
            {
                Debug.LogWarningFormat("[ScreenDetail].DisposeScreen() Screen '{0}' is not loaded. Probably currently being unloaded or already unloaded", this.ScreenName);
                callback?.Invoke(this);
                return;
            }
            
            // The screen is unloaded unless it is marked to stay in memory and preloading is
            // enabled in both the manager and the player preference. forceUnload overrides all of
            // these.
            if (this.PreloadSetting == ScreenPreloadType.UnloadOnExit || screenManager.PreloadTime == ScreensPreloadTime.Never || !ScreenManager.PreloadUserTurnedOn || forceUnload)
            {
                // Scene is currently loading -> load operation has to be finished so UnloadAsync() operation can be performed
                if (this._loadOperation != null)
                {
                    // The load coroutine is stopped so it cannot finish setup on a scene that is
                    // about to be unloaded.
                    if (this._loadingCoroutine != null)
                    {
                        screenManager.StopCoroutine(this._loadingCoroutine);
                        this._loadingCoroutine = null;
                    }
                    screenManager.StartCoroutine(this.DoUnloadSceneAfterLoad(callback));
                }
                else
                {
                    // The controller is deactivated before the asynchronous unload starts, so the
                    // screen stops showing and responding while Unity tears it down.
                    this._screenController.SetActive(false);
			        screenManager.StartCoroutine(this.DoUnloadScene(callback));
                }
            }
            else
            {
                // Only turn off controller GameObject so screen can be used later again
                this._screenController.SetActive(false);
                callback?.Invoke(this);
            }
        }

        /// <summary>
        /// Return true if the screen is going to be unloaded via DisposeScreen() call.
        /// </summary>
        /// <param name="screenManager">Screen manager holding the preload settings.</param>
        public bool IsGoingToBeUnloaded(ScreenManager screenManager)
        {
            // This uses the same conditions as DisposeScreen but without forceUnload, so it
            // predicts what a normal screen change will do.
            return this.PreloadSetting == ScreenPreloadType.UnloadOnExit ||
                   screenManager.PreloadTime == ScreensPreloadTime.Never || !ScreenManager.PreloadUserTurnedOn;
        }

        /// <summary>
        /// Wait for scene load to finish and then perform scene unload.
        /// </summary>
        /// <param name="callback">Callback that gets called when the scene unloading is complete.</param>
        private IEnumerator DoUnloadSceneAfterLoad(Action<ScreenDetail> callback = null)
        {
            // Unity can only unload a scene once its load operation has finished, so this waits
            // for the load to complete first.
            while (!this._loadOperation.isDone)
            {
                yield return null;
            }
            
            this._loadOperation = null;
            
            Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(this.ScreenName);
            if (scene.IsValid())
            {
                this.LoadedScene = scene;
            }
            else
            {
                // Resetting _isLoading here matters because DoUnloadScene refuses to run while
                // _isLoading is true.
                Debug.LogErrorFormat("[ScreenDetail] Couldn't load scene '{0}' because scene doesn't exist in build settings.", scene.name);
                this._isLoading = false;
                this._isLoaded = false;
                this.LoadedScene = null;
                this._loadingCoroutine = null;
                callback?.Invoke(this);
                
                yield break;
            }
            
            yield return this.DoUnloadScene(callback);
        }
        
        /// <summary>
        /// Unload scene.
        /// </summary>
        /// <param name="callback">Callback that gets called when the unload is complete.</param>
        private IEnumerator DoUnloadScene(Action<ScreenDetail> callback = null)
        {
            // Because setup stopped, _isLoading can still be true after the wait above. In that
            // case this guard ends the unload, and only the callback runs.
            if (this._isLoading)
            {
                Debug.LogErrorFormat("[ScreenDetail] Couldn't unload scene '{0}' because scene is already currently being unloaded.", this.ScreenName);
                callback?.Invoke(this);
                yield break;
            }
            if (this._isUnloading)
            {
                Debug.LogErrorFormat("[ScreenDetail] Couldn't unload scene '{0}' because scene is currently being unloaded.", this.ScreenName);
                callback?.Invoke(this);
                yield break;
            }
            if (this.LoadedScene == null)
            {
                Debug.LogErrorFormat("[ScreenDetail] DoUnloadScene() called when no scene was loaded. Scene '{0}'", this.ScreenName);
                callback?.Invoke(this);
                yield break;
            }
            
            // State is cleared as soon as the unload starts, not when it finishes. From this point
            // IsLoaded is false and ScreenController is null, even while the scene still exists.
            this._isUnloading = true;
            this._unloadOperation = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(this.LoadedScene.Value);
            this.LoadedScene = null;
            this._isLoaded = false;
            this._rootGameObjects = null;
            this._screenController = null;
            while (!this._unloadOperation.isDone)
            {
                yield return null;
            }
            this._unloadOperation = null;
            this._isUnloading = false;
            callback?.Invoke(this);
        }
        
        /// <summary>
        /// Find screen controller, set it up and initialize it.
        /// </summary>
        /// <param name="loadedScene">Loaded scene that will be setup.</param>
        private IEnumerator SetupScreen(Scene loadedScene)
        {
            this._rootGameObjects = loadedScene.GetRootGameObjects();
            
            // The first root object that has a BaseScreenController wins. Controllers on child
            // objects are never found.
            for (int i = 0; i < this._rootGameObjects.Length; i++)
            {
                this._screenController = this._rootGameObjects[i].GetComponent<BaseScreenController>();
                if (this._screenController != null)
                {
                    break;
                }
            }
            
            // Scene load finished, next step is setting up screen controller
            this._sceneSetupProgress = 0.4f;
            
            // Without a controller in the scene, a default one is created in the loaded scene.
            // Calls such as SetActive and SetFocus therefore always have a target.
            if (this._screenController == null)
            {
                GameObject controllerGO = new GameObject();
                controllerGO.name = ScreenDetail.ScreenControllerGameObjName;
                UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(controllerGO, loadedScene);
                this._screenController = controllerGO.AddComponent<BaseScreenController>();
                Debug.LogWarningFormat("[ScreenDetail] ScreenController not found in scene '{0}'! DefaultScreenController was added.", this.ScreenName);
                
                this._sceneSetupProgress = 1f;
                yield return null;
            }

            // _isLoading is cleared before InitializeScreen runs. A second load request made
            // during initialisation is therefore not blocked by the IsLoading guard.
            this._isLoading = false;
            
            yield return this._screenController.InitializeScreen();
            this._sceneSetupProgress = 1f;
            yield return null;
        }

        /// <summary>
        /// Unload and load back the same scene.
        /// </summary>
        /// <param name="screenManager">Screen manager that will be used to start coroutine for reloading scene.</param>
        /// <param name="unloadOldImmediately">If true, old scene is unloaded immediately and only after it has finished, new scene is loaded. If false, new scene is loaded, switched to New Active Scene and then old scene is unloaded</param>
        public IEnumerator ReloadScene(ScreenManager screenManager, bool unloadOldImmediately)
        {
            // These guards match DoUnloadScene. A reload needs a loaded scene that is not busy,
            // and none of these paths dispatches the result signal.
            if (this._isLoading)
            {
                Debug.LogErrorFormat("[ScreenDetail] Couldn't unload scene '{0}' because scene is already currently being unloaded.", this.ScreenName);
                yield break;
            }
            if (this._isUnloading)
            {
                Debug.LogErrorFormat("[ScreenDetail] Couldn't unload scene '{0}' because scene is currently being unloaded.", this.ScreenName);
                yield break;
            }
            if (this.LoadedScene == null)
            {
                Debug.LogErrorFormat("[ScreenDetail] DoUnloadScene() called when no scene was loaded. Scene '{0}'", this.ScreenName);
                yield break;
            }

            // The old scene's hash code is kept so the old and new scenes, which have the same
            // name, can be told apart once both are loaded at the same time.
            int oldScreenHash = this.LoadedScene != null ? this.LoadedScene.Value.GetHashCode() : 0;
            Scene oldScene = this.LoadedScene.Value;
            // Unload scene
            if (unloadOldImmediately)
            {
                // In immediate mode the old scene's state is cleared before the new load starts,
                // so IsLoaded is false for the whole reload.
                this._unloadOperation = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(this.LoadedScene.Value);
                this._isUnloading = true;
                this.LoadedScene = null;
                this._isLoaded = false;
                this._rootGameObjects = null;
                this._screenController = null;
            }
            
            this._isLoading = true;
            this._loadError = false;
            // Load scene
            this._loadOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(this.ScreenName, LoadSceneMode.Additive);
            // The loop waits for both operations together in immediate mode, and in the other mode
            // only for the load.
            while (
                (unloadOldImmediately && !this._unloadOperation.isDone) ||
                !this._loadOperation.isDone)
            {
                yield return null;
            }
            this._unloadOperation = null;
            this._loadOperation = null;
            this._isUnloading = false;
            
            // GetSceneByName could return the old copy, so all loaded scenes are searched for a
            // same-named scene with a different hash.
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene loadedScene = SceneManager.GetSceneAt(i);
                // There could be 2 scenes with name this.ScreenName. One is the new scene that's being loaded,
                // the other one is the scene that is currently active. Don't try to load this old (soon unloaded) scene!
                if (loadedScene.name == this.ScreenName && loadedScene.GetHashCode() != oldScreenHash)
                {
                    if (loadedScene.IsValid())
                    {
                        this.LoadedScene = loadedScene;
                    }
                    else
                    {
                        Debug.LogErrorFormat("[ScreenDetail] Couldn't load scene '{0}' because scene doesn't exist in build settings.", this.ScreenName);
                        this._isLoading = false;
                        this.LoadedScene = null;
                        this._isLoaded = false;
                        // This exit leaves _isLoaded false without dispatching the result signal,
                        // which ends the caller's wait as a failure.
                        yield break;
                    }
                    break;
                }
            }

            // Unload scene
            if (!unloadOldImmediately)
            {
                // In deferred mode the old scene is only unloaded once the new one has been found,
                // so one copy of the screen stays in memory at all times.
                this._unloadOperation = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(oldScene);
                this._isUnloading = true;
                while (!this._unloadOperation.isDone)
                {
                    yield return null;
                }
                this._unloadOperation = null;
                this._isUnloading = false;
            }

            if (this.LoadedScene != null)
            {
                yield return this.SetupScreen(this.LoadedScene.Value);

                // The result signal is dispatched only when a new scene was found. If no matching
                // scene exists, the screen is left unloaded without any notification.
                this._isLoaded = true;
                this.OnScreenLoadResultSignal.Dispatch(this);
            }
        }
    }
}
