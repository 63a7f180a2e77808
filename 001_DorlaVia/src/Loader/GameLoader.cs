/*
 * Loads a list of scenes additively one after another and drives a single progress value, shown by
 * an optional LoaderDisplay found in a loader scene. Start launches the LoadScenes coroutine. It
 * first loads and activates the loader scene. Then, for each enabled entry, it runs LoadAsync, may
 * wait on IHasLoadingCoroutine objects, and may activate or unload the scene. Progress lives in
 * the shared fields _currentPercentage, _currentWeight and _totalWeight, which LoadAsync reads and
 * advances, so they must be set before each load starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

namespace DorlaVia.Loader
{
    public class GameLoader : MonoBehaviour
    {
        [Header("Loading Settings")]
        public bool ApplicationRunInBackground;
        /// <summary>
        /// Copied into Application.backgroundLoadingPriority just before each load starts;
        /// UnloadThreadPriority is copied the same way before each unload.
        /// </summary>
        public ThreadPriority LoadThreadPriority;
        public ThreadPriority UnloadThreadPriority;

        [Header("Scenes")]
        public string LoaderScreenName;
        /// <summary>
        /// Processed in list order; entries with an empty SceneName or marked Disabled are skipped
        /// both when summing weights and when loading.
        /// </summary>
        public List<SceneSetup> SceneLoadList;

        /// <summary>
        /// When true, the scene containing this GameObject is unloaded as the very last step of
        /// LoadScenes.
        /// </summary>
        public bool UnloadSelf = true;

        /// <summary>
        /// Most recently started load or unload operation; concurrent coroutines share it, so each
        /// copies it into a local right after starting its operation.
        /// </summary>
        private AsyncOperation _operation;
        private LoaderDisplay _loaderDisplay;
        /// <summary>
        /// Sum of LoadPercentageWeight over enabled, named scenes; each scene's share of the bar is
        /// its weight divided by this.
        /// </summary>
        private float _totalWeight;
        /// <summary>
        /// Weight of the scene now loading, halved when that scene also runs loading coroutines so
        /// the load itself fills only half its share.
        /// </summary>
        private float _currentWeight;
        /// <summary>
        /// Fraction of total progress completed so far; with weights 1, 1 and 2 it steps 0, 0.25,
        /// 0.5, 1.
        /// </summary>
        private float _currentPercentage;
        private Coroutine _loadScenesCoroutine;
        /// <summary>
        /// Set once when a LoaderDisplay is found; OnProgressChange tests this flag instead of the
        /// component reference.
        /// </summary>
        private bool _isLoaderDisplayNotNull;

        #region Unity

        void Start()
        {
            // very weird that this has to be here, but it does not work otherwise for WebGL
            Application.runInBackground = true;
            // Keeps the device awake; nothing in this class resets the sleep timeout.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            _loadScenesCoroutine = StartCoroutine(LoadScenes());
        }

        #endregion

        #region Public

        /// <summary>
        /// The loader scene is loaded and searched before any progress is reported. The weight
        /// fields are set before each LoadAsync call, because LoadAsync reads them to scale its
        /// progress.
        /// </summary>
        IEnumerator LoadScenes()
        {
            if (!string.IsNullOrEmpty(LoaderScreenName))
            {
                Debug.LogFormat("GameLoader ...Loading loader scene \"{0}\"", LoaderScreenName);
                yield return LoadAsync(LoaderScreenName);

                Debug.LogFormat("GameLoader ...Setting scene \"{0}\" as Active", LoaderScreenName);
                var loaderScene = SceneManager.GetSceneByName(LoaderScreenName);
                // Once this scene is active, objects created while loading default to it.
                SceneManager.SetActiveScene(loaderScene);

                // find the LoaderDisplay object
                var loaderRootObjects = loaderScene.GetRootGameObjects();
                // Only root objects and their own components are searched; a LoaderDisplay on a
                // child is not found, and progress then updates nothing.
                for (var i = 0; i < loaderRootObjects.Length; i++)
                {
                    _loaderDisplay = loaderRootObjects[i].GetComponent<LoaderDisplay>();
                    if (_loaderDisplay != null)
                    {
                        _isLoaderDisplayNotNull = true;
                        break;
                    }
                }
            }

            // First pass sums the weights with the same filter used when loading, so the per-scene
            // shares add up to 1.
            _totalWeight = 0.0f;
            _currentPercentage = 0.0f;
            for (var i = 0; i < SceneLoadList.Count; i++)
            {
                var sceneSetup = SceneLoadList[i];
                if (string.IsNullOrEmpty(sceneSetup.SceneName)) continue;
                if (sceneSetup.Disabled) continue;
                _totalWeight += sceneSetup.LoadPercentageWeight;
            }

            // load all
            if (SceneLoadList != null)
            {
                var currentSceneRootGameObjects = new List<GameObject>(16);
                for (var i = 0; i < SceneLoadList.Count; i++)
                {
                    var sceneSetup = SceneLoadList[i];
                    if (string.IsNullOrEmpty(sceneSetup.SceneName)) continue;
                    if (sceneSetup.Disabled) continue;

                    _currentWeight = sceneSetup.LoadPercentageWeight;
                    // Where progress must stand once this scene is fully done, taken from the full
                    // weight before any halving; weight 2 of total 4 starting at 0.25 gives 0.75.
                    var percentageAfterScene = _currentPercentage + (_currentWeight / _totalWeight);
                    
                    if (sceneSetup.RunLoadingCoroutines)
                    {
                        // Splits the scene's share between LoadAsync (first half) and the loading
                        // coroutines (second half). With weight 2 of 4 starting at 0, LoadAsync
                        // moves 0 to 0.25 and the coroutines move 0.25 to 0.5.
                        _currentWeight *= 0.5f;
                    }

                    Debug.LogFormat("GameLoader ...Loading scene \"{0}\"", sceneSetup.SceneName);
                    yield return LoadAsync(sceneSetup.SceneName);

                    Debug.LogFormat("GameLoader ...Scene \"{0}\" loaded", sceneSetup.SceneName);
                    var currentLoadScene = SceneManager.GetSceneByName(sceneSetup.SceneName);
                    
                    if (sceneSetup.RunLoadingCoroutines)
                    {
                        // Fills the reused list with this scene's root objects; only roots are
                        // checked, and only the first IHasLoadingCoroutine component on each.
                        currentLoadScene.GetRootGameObjects(currentSceneRootGameObjects);
                        var loadingCoroutineObjects = new List<IHasLoadingCoroutine>();
                        foreach (var rootGameObject in currentSceneRootGameObjects)
                        {
                            var loadingObj = rootGameObject.GetComponent<IHasLoadingCoroutine>();
                            if (loadingObj != null)
                            {
                                loadingCoroutineObjects.Add(loadingObj);
                                // Started on this GameLoader, so these coroutines stop if this
                                // component is destroyed.
                                StartCoroutine(loadingObj.LoadingCoroutine());
                            }
                        }

                        if (loadingCoroutineObjects.Count > 0)
                        {
                            float localProgress = 0.0f;
                            // LoadAsync has already advanced _currentPercentage by the halved
                            // share, so this is the start point of the coroutine half.
                            var percentageAfterLoad = _currentPercentage;
                            // Polls once per frame until the summed progress reaches the object
                            // count, for example when every object reports 1; an object that never
                            // reaches its full value keeps this loop running.
                            do
                            {
                                localProgress = 0.0f;
                                foreach (var item in loadingCoroutineObjects)
                                {
                                    localProgress += item.GetLoadingProgress();
                                }
                                // Maps the objects' average progress linearly onto the second
                                // half; two objects at 1 and 0 give 0.5, the midpoint between
                                // percentageAfterLoad and percentageAfterScene.
                                var newPercentage = Mathf.Lerp(percentageAfterLoad, percentageAfterScene, localProgress / loadingCoroutineObjects.Count);
                                // Unchanged frames make no display call.
                                if (!Mathf.Approximately(newPercentage, _currentPercentage))
                                {
                                    _currentPercentage = newPercentage;
                                    OnProgressChange(_currentPercentage, false);
                                }
                                yield return null;
                            }
                            while (localProgress < loadingCoroutineObjects.Count);
                        }

                        // Emptied so that no references to this scene's roots stay in the list.
                        currentSceneRootGameObjects.Clear();
                    }

                    // Snaps to the exact end of this scene's share, for scenes with or without
                    // loading coroutines.
                    _currentPercentage = percentageAfterScene;
                    OnProgressChange(_currentPercentage, false);

                    // helps with duplicitly called OnEnable
                    // helps with one frame long glitches between scenes
                    yield return null;

                    if (sceneSetup.SetActiveOnLoad)
                    {
                        Debug.LogFormat("GameLoader ...Setting scene \"{0}\" as Active", sceneSetup.SceneName);
                        SceneManager.SetActiveScene(currentLoadScene);
                    }

                    if (sceneSetup.UnloadAfterActivation)
                    {
                        Debug.LogFormat("GameLoader ...Unloading scene \"{0}\"", sceneSetup.SceneName);
                        // When waiting, the next scene starts only after this unload finishes;
                        // otherwise the unload runs alongside the next LoadAsync, which is why
                        // both coroutines copy _operation into a local.
                        if (sceneSetup.WaitForUnloadToComplete)
                        {
                            yield return StartCoroutine(UnloadAsync(sceneSetup.SceneName));
                            Debug.LogFormat("GameLoader ...Scene \"{0}\" unloaded", sceneSetup.SceneName);
                        }
                        else
                        {
                            StartCoroutine(UnloadAsync(sceneSetup.SceneName));
                        }
                    }
                }
            }

            Debug.LogFormat("GameLoader ...Setting \"runInBackground\" to {0}", ApplicationRunInBackground);
            Application.runInBackground = ApplicationRunInBackground;

            if (!string.IsNullOrEmpty(LoaderScreenName))
            {
                Debug.LogFormat("GameLoader ...Unloading loader scene \"{0}\"", LoaderScreenName);
                // Not awaited; unloading the loader scene removes the LoaderDisplay, and nothing
                // calls OnProgressChange after this point.
                SceneManager.UnloadSceneAsync(LoaderScreenName);
            }
            if (UnloadSelf)
            {
                Debug.Log("GameLoader ...Self unloading");
                // Comes last because unloading this GameObject's own scene destroys it and ends
                // the coroutines started on it.
                SceneManager.UnloadSceneAsync(this.gameObject.scene);
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Waits a frame, starts an additive load, then each frame reports _currentPercentage plus
        /// the operation progress times this scene's share; with 0.25 done, share 0.25 and progress
        /// 0.5 it reports 0.375. When the load finishes it advances _currentPercentage by the
        /// share, which LoadScenes relies on.
        /// </summary>
        IEnumerator LoadAsync(string sceneName, System.Action callback = null)
        {
            // helps with duplicitly called OnEnable
            // helps with one frame long glitches between scenes
            yield return null;

            StartLoadOperationAdditive(sceneName);
            // Local copy, because an unload coroutine running at the same time can replace
            // _operation.
            var operation = _operation;

            float lastProgress = 0f;
            while (operation.isDone == false)
            {
                yield return null;
                var weightedProgress = _currentPercentage + (operation.progress * (_currentWeight / _totalWeight));
                if (!Mathf.Approximately(weightedProgress, lastProgress))
                {
                    OnProgressChange(weightedProgress, operation.isDone);
                    lastProgress = weightedProgress;
                }
            }

            _currentPercentage = _currentPercentage + (_currentWeight / _totalWeight);

            // The optional callback runs after the percentage has been advanced.
            if (callback != null) callback.Invoke();
        }

        /// <summary>
        /// Same frame wait and local copy of the operation as LoadAsync, but it reports no
        /// progress; it only yields until the unload is done.
        /// </summary>
        IEnumerator UnloadAsync(string sceneName, System.Action callback = null)
        {
            // helps with duplicitly called OnEnable
            // helps with one frame long glitches between scenes
            yield return null;

            StartUnloadOperation(sceneName);
            var operation = _operation;

            float lastProgress = 0f;
            while (operation.isDone == false)
            {
                yield return null;
                if (!Mathf.Approximately(operation.progress, lastProgress))
                {
                    lastProgress = operation.progress;
                }
            }

            if (callback != null) callback.Invoke();
        }

        void StartLoadOperationAdditive(string sceneName)
        {
            StartLoadOperation(sceneName, LoadSceneMode.Additive);
        }

        void StartLoadOperationSingle(string sceneName)
        {
            StartLoadOperation(sceneName, LoadSceneMode.Single);
        }

        void StartLoadOperation(string sceneName, LoadSceneMode loadSceneMode)
        {
            // The global background priority is set before the operation starts, so it applies to
            // this load.
            Application.backgroundLoadingPriority = LoadThreadPriority;
            _operation = SceneManager.LoadSceneAsync(sceneName, loadSceneMode);
        }

        void StartUnloadOperation(string sceneName)
        {
            Application.backgroundLoadingPriority = UnloadThreadPriority;
            _operation = SceneManager.UnloadSceneAsync(sceneName);
        }

        void OnProgressChange(float progress, bool isDone)
        {
            // Forwards to the display only when one was found in the loader scene; otherwise
            // progress is dropped.
            if (_isLoaderDisplayNotNull)
            {
                _loaderDisplay.SetPercentage(progress);
            }
        }

        #endregion
    }
}
