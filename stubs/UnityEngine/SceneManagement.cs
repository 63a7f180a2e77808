// Stand-in for UnityEngine.SceneManagement (Unity engine). There are no scene files: the host or a
// test registers each scene by name with the code that makes its root objects (Register), and
// LoadSceneAsync makes them over frames, holding Awake and OnEnable until the scene is complete.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    /// <summary>How a scene is loaded.</summary>
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    /// <summary>The stand-in's record of a loaded scene.</summary>
    internal sealed class SceneData
    {
        public string Name;
        public bool IsLoaded;
        public readonly List<GameObject> Roots = new List<GameObject>();
    }

    /// <summary>A handle to a loaded scene.</summary>
    public struct Scene
    {
        internal readonly SceneData Data;

        internal Scene(SceneData data) { Data = data; }

        public string name { get { return Data != null ? Data.Name : null; } }

        /// <summary>
        /// The path is always built from the name under Assets/Scenes, where Unity gives the
        /// scene's real asset path.
        /// </summary>
        public string path { get { return Data != null ? "Assets/Scenes/" + Data.Name + ".unity" : null; } }

        public bool isLoaded { get { return Data != null && Data.IsLoaded; } }

        public bool IsValid() { return Data != null; }

        public GameObject[] GetRootGameObjects()
        {
            return Data == null ? new GameObject[0] : Data.Roots.Where(g => !g.IsDestroyed).ToArray();
        }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(GetRootGameObjects());
        }

        public override bool Equals(object other) { return other is Scene && ((Scene)other).Data == Data; }

        public override int GetHashCode() { return Data != null ? Data.GetHashCode() : 0; }

        public static bool operator ==(Scene a, Scene b) { return a.Data == b.Data; }

        public static bool operator !=(Scene a, Scene b) { return a.Data != b.Data; }
    }

    /// <summary>Loads, unloads and finds scenes.</summary>
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> _registered = new Dictionary<string, Action>();
        private static readonly List<SceneData> _loaded = new List<SceneData>();
        private static readonly List<PendingOperation> _operations = new List<PendingOperation>();
        private static SceneData _active;
        private static SceneData _building;
        private static SceneData _dontDestroy;

        /// <summary>Frames that a scene load or unload takes.</summary>
        private const int OperationFrames = 2;

        private class PendingOperation
        {
            public AsyncOperation Operation;
            public int FramesLeft;
            public Action Finish;
        }

        /// <summary>Stand-in only: registers a scene by name with the code that makes its root objects.</summary>
        public static void Register(string sceneName, Action makeRootObjects)
        {
            _registered[sceneName] = makeRootObjects;
        }

        internal static void ResetAll()
        {
            _registered.Clear();
            _loaded.Clear();
            _operations.Clear();
            _active = null;
            _building = null;
            _dontDestroy = null;
        }

        internal static SceneData SceneForNewObjects()
        {
            if (_building != null) return _building;
            if (_active == null)
            {
                _active = NewScene("Untitled");
            }
            return _active;
        }

        private static SceneData NewScene(string sceneName)
        {
            var data = new SceneData
            {
                Name = sceneName,
                IsLoaded = true
            };
            _loaded.Add(data);
            return data;
        }

        internal static void MoveToDontDestroyOnLoad(GameObject root)
        {
            if (_dontDestroy == null)
            {
                _dontDestroy = new SceneData { Name = "DontDestroyOnLoad", IsLoaded = true };
            }
            MoveRoot(root, _dontDestroy);
        }

        private static void MoveRoot(GameObject root, SceneData target)
        {
            if (root.OwnScene == target) return;
            if (root.OwnScene != null) root.OwnScene.Roots.Remove(root);
            root.OwnScene = target;
            target.Roots.Add(root);
        }

        public static int sceneCount { get { return _loaded.Count; } }

        public static Scene GetActiveScene() { return new Scene(SceneForNewObjects()); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            _active = scene.Data;
            return true;
        }

        public static Scene GetSceneAt(int index) { return new Scene(_loaded[index]); }

        public static Scene GetSceneByName(string sceneName)
        {
            return new Scene(_loaded.FirstOrDefault(s => s.Name == sceneName || s.Name.EndsWith("/" + sceneName)));
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            // A non-root object or an invalid scene is ignored silently here, where Unity reports
            // an error instead.
            if (go.transform.parent != null || !scene.IsValid()) return;
            MoveRoot(go, scene.Data);
        }

        private static bool IsRegistered(string sceneName)
        {
            if (_registered.ContainsKey(sceneName)) return true;
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            return false;
        }

        public static void LoadScene(string sceneName)
        {
            // The scene is built within this call, where Unity's LoadScene finishes it in the next
            // frame.
            if (IsRegistered(sceneName)) MakeScene(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!IsRegistered(sceneName)) return null;
            var op = new AsyncOperation();
            // The load takes OperationFrames ticks however much the scene holds, where Unity's
            // time depends on the scene's content.
            _operations.Add(new PendingOperation { Operation = op, FramesLeft = OperationFrames, Finish = () => MakeScene(sceneName, mode) });
            return op;
        }

        private static void MakeScene(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in _loaded.ToList()) Unload(s);
            }
            var data = NewScene(sceneName);
            var previous = _building;
            _building = data;
            StandIn.BeginSuspend();
            try
            {
                _registered[sceneName]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                _building = previous;
            }
            if (mode == LoadSceneMode.Single || _active == null || !_active.IsLoaded) _active = data;
            StandIn.EndSuspend();
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

        /// <summary>
        /// Any loaded scene may be unloaded here, the last one too, which Unity refuses.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            var op = new AsyncOperation();
            var data = scene.Data;
            _operations.Add(new PendingOperation { Operation = op, FramesLeft = OperationFrames, Finish = () => Unload(data) });
            return op;
        }

        private static void Unload(SceneData data)
        {
            if (!data.IsLoaded) return;
            foreach (var root in data.Roots.ToList()) StandIn.DestroyNow(root);
            data.IsLoaded = false;
            _loaded.Remove(data);
            if (_active == data) _active = _loaded.FirstOrDefault();
        }

        internal static void Tick()
        {
            foreach (var p in _operations.ToList())
            {
                p.FramesLeft--;
                if (p.FramesLeft > 0)
                {
                    p.Operation.progress = Mathf.Min(0.9f, p.Operation.progress + 0.9f / OperationFrames);
                    continue;
                }
                _operations.Remove(p);
                p.Finish();
                p.Operation.Complete();
            }
        }
    }
}
