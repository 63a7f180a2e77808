// The engine stand-in's own entry (not part of Unity's API): it plays the player loop. The host
// and the tests call RunFrame to run one frame: time advances by a fixed step, then Start, Update,
// invokes, coroutines, LateUpdate, end-of-frame coroutines and the queued destroys run, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Runs the stand-in engine's frames and keeps its objects, coroutines and invokes.
    /// </summary>
    public static class StandIn
    {
        /// <summary>Seconds of game time that one frame advances.</summary>
        public static float FrameStep = 1f / 30f;

        /// <summary>The exceptions that the game's code threw into the engine (logged as Unity does).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        private static readonly List<GameObject> _gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        private static readonly List<Object> _destroyQueue = new List<Object>();
        private static readonly Dictionary<string, MethodInfo> _messageCache = new Dictionary<string, MethodInfo>();
        private static int _suspend;
        private static readonly List<Component> _pending = new List<Component>();

        private class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
        }

        #region Frames

        /// <summary>Runs one frame of the player loop.</summary>
        public static void RunFrame()
        {
            // Each frame moves the clock by the fixed FrameStep, not by the real time the frame
            // took as Unity does, so runs repeat exactly from frame to frame.
            Time.Advance(FrameStep);
            Input.BeginFrame();
            SceneManager.Tick();

            foreach (var mb in _behaviours.ToList())
            {
                if (mb.IsDestroyed || mb.Started || !mb.EnableCalled || !mb.isActiveAndEnabled) continue;
                mb.Started = true;
                var routine = InvokeMessage(mb, "Start", null) as IEnumerator;
                if (routine != null) StartCoroutine(mb, routine);
            }

            // RunFrame sends no FixedUpdate and runs no physics step, unlike Unity, which calls
            // FixedUpdate on its own fixed timestep before Update.
            SendToActive("Update");
            RunInvokes();
            RunCoroutines(false);
            SendToActive("LateUpdate");
            RunCoroutines(true);
            RunDestroyQueue();
        }

        /// <summary>Runs the given number of frames.</summary>
        public static void RunFrames(int count)
        {
            for (var i = 0; i < count; i++) RunFrame();
        }

        /// <summary>Runs frames until the condition holds; false if it did not within maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
        {
            for (var i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                RunFrame();
            }
            return condition();
        }

        /// <summary>Runs frames until the given game time has passed.</summary>
        public static void RunFor(float seconds)
        {
            var end = Time.time + seconds;
            while (Time.time < end) RunFrame();
        }

        /// <summary>Sends OnApplicationPause to every active script, as the OS does on pause and resume.</summary>
        public static void ApplicationPause(bool paused) { SendToActive("OnApplicationPause", paused); }

        /// <summary>Sends OnApplicationQuit to every active script.</summary>
        public static void ApplicationQuit() { SendToActive("OnApplicationQuit"); }

        /// <summary>
        /// Ends every object, scene, registration and timer of the stand-in and points its data folder
        /// (PlayerPrefs, persistentDataPath) at dataDir (a fresh temporary folder when null).
        /// </summary>
        public static void Reset(string dataDir = null)
        {
            for (var pass = 0; pass < 3 && _gameObjects.Count > 0; pass++)
            {
                foreach (var go in _gameObjects.Where(g => g.transform.parent == null).ToList())
                {
                    try { DestroyNow(go); }
                    catch (Exception) { }
                }
            }
            // Whatever the teardown itself made is ended too.
            foreach (var go in _gameObjects.ToList())
            {
                foreach (var c in go.ComponentList) c.IsDestroyed = true;
                go.IsDestroyed = true;
            }
            _gameObjects.Clear();
            _behaviours.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _destroyQueue.Clear();
            _pending.Clear();
            _suspend = 0;
            Exceptions.Clear();
            SceneManager.ResetAll();
            Resources.Clear();
            Time.ResetAll();
            Input.ResetAll();
            Random.InitState(0);
            Application.DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "GameData-" + Guid.NewGuid().ToString("N"));
            PlayerPrefs.Reload();
            ResetServices();
        }

        // The other stand-ins keep state outside the objects: a reset starts them afresh too (the
        // server from what the new data folder holds).
        private static void ResetServices()
        {
            PlayFab.PlayFabServer.Reset();
            I2.Loc.LocalizationManager.StandInReset();
            Facebook.Unity.FB.StandInReset();
            Firebase.Analytics.FirebaseAnalytics.StandInEvents.Clear();
            Purchasing.UnityPurchasing.StandInPays = false;
            Purchasing.UnityPurchasing.StandInPaid.Clear();
        }

        #endregion

        #region Objects and messages

        internal static void Register(GameObject go) { _gameObjects.Add(go); }

        internal static IEnumerable<GameObject> AllGameObjects() { return _gameObjects.Where(g => !g.IsDestroyed).ToList(); }

        /// <summary>Holds Awake and OnEnable of new components until EndSuspend, as a scene load does.</summary>
        internal static void BeginSuspend() { _suspend++; }

        internal static void EndSuspend()
        {
            if (--_suspend > 0) return;
            var pending = _pending.ToList();
            _pending.Clear();
            foreach (var c in pending) Refresh(c);
        }

        internal static void OnComponentAdded(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null) _behaviours.Add(mb);
            if (_suspend > 0)
            {
                _pending.Add(c);
                return;
            }
            Refresh(c);
        }

        /// <summary>Runs Awake, OnEnable or OnDisable as the component's active state now asks.</summary>
        internal static void Refresh(Component c)
        {
            if (_suspend > 0 || c.IsDestroyed || c.gameObject == null) return;
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            var active = mb.gameObject.activeInHierarchy;
            if (!mb.Awoken && active)
            {
                mb.Awoken = true;
                InvokeMessage(mb, "Awake", null);
                if (mb.IsDestroyed) return;
            }
            var shouldBeEnabled = mb.Awoken && mb.isActiveAndEnabled;
            if (shouldBeEnabled && !mb.EnableCalled)
            {
                mb.EnableCalled = true;
                InvokeMessage(mb, "OnEnable", null);
            }
            else if (!shouldBeEnabled && mb.EnableCalled)
            {
                mb.EnableCalled = false;
                InvokeMessage(mb, "OnDisable", null);
            }
            if (!mb.gameObject.activeInHierarchy) StopAllCoroutines(mb);
        }

        internal static object InvokeMessage(object target, string name, object arg)
        {
            var method = FindMessage(target.GetType(), name, arg != null);
            if (method == null) return null;
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        private static MethodInfo FindMessage(Type type, string name, bool withArg)
        {
            var key = type.FullName + "|" + name + "|" + withArg;
            MethodInfo found;
            if (_messageCache.TryGetValue(key, out found)) return found;
            // With an argument, a method that takes it comes before one that takes none.
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= (withArg ? 1 : 0) && !m.IsGenericMethodDefinition)
                    .OrderByDescending(m => m.GetParameters().Length)
                    .FirstOrDefault();
                if (found != null) break;
            }
            _messageCache[key] = found;
            return found;
        }

        private static void SendToActive(string message, object arg = null)
        {
            foreach (var mb in _behaviours.ToList())
            {
                if (mb.IsDestroyed || !mb.isActiveAndEnabled) continue;
                if ((message == "Update" || message == "LateUpdate") && !mb.Started) continue;
                InvokeMessage(mb, message, arg);
            }
        }

        internal static void QueueDestroy(Object obj) { _destroyQueue.Add(obj); }

        private static void RunDestroyQueue()
        {
            var due = _destroyQueue.ToList();
            _destroyQueue.Clear();
            foreach (var obj in due) DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (var child in go.transform.Children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.ComponentList.ToList())
                {
                    if (!(c is Transform)) DestroyComponent(c);
                }
                if (go.transform.parent != null) go.transform.parent.Children.Remove(go.transform);
                if (go.OwnScene != null) go.OwnScene.Roots.Remove(go);
                go.transform.IsDestroyed = true;
                go.IsDestroyed = true;
                _gameObjects.Remove(go);
                return;
            }
            var comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform)
                {
                    DestroyNow(comp.gameObject);
                    return;
                }
                DestroyComponent(comp);
                comp.gameObject.ComponentList.Remove(comp);
                return;
            }
            if (obj is ScriptableObject)
            {
                InvokeMessage(obj, "OnDisable", null);
                InvokeMessage(obj, "OnDestroy", null);
            }
            obj.IsDestroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.IsDestroyed) return;
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb.EnableCalled)
                {
                    mb.EnableCalled = false;
                    InvokeMessage(mb, "OnDisable", null);
                }
                if (mb.Awoken) InvokeMessage(mb, "OnDestroy", null);
                StopAllCoroutines(mb);
                CancelInvokes(mb);
                _behaviours.Remove(mb);
            }
            c.IsDestroyed = true;
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy || owner.IsDestroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        private static void Step(Coroutine co)
        {
            while (!co.Finished)
            {
                var top = co.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.Finished) return;
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                var y = top.Current;
                co.EndOfFrame = false;
                if (y == null)
                {
                    var frame = Time.frameCount;
                    co.Ready = () => Time.frameCount > frame;
                    return;
                }
                if (y is WaitForEndOfFrame)
                {
                    co.EndOfFrame = true;
                    co.Ready = () => true;
                    return;
                }
                var seconds = y as WaitForSeconds;
                if (seconds != null)
                {
                    var until = Time.time + seconds.Seconds;
                    co.Ready = () => Time.time >= until - 1e-5f;
                    return;
                }
                var other = y as Coroutine;
                if (other != null)
                {
                    co.Ready = () => other.Finished;
                    if (!other.Finished) return;
                    continue;
                }
                var op = y as AsyncOperation;
                if (op != null)
                {
                    co.Ready = () => op.isDone;
                    if (!op.isDone) return;
                    var f = Time.frameCount;
                    co.Ready = () => Time.frameCount > f;
                    return;
                }
                var nested = y as IEnumerator;
                if (nested != null)
                {
                    co.Stack.Push(nested);
                    continue;
                }
                var next = Time.frameCount;
                co.Ready = () => Time.frameCount > next;
                return;
            }
        }

        private static void Finish(Coroutine co)
        {
            if (co.Finished) return;
            co.Finished = true;
            _coroutines.Remove(co);
            foreach (var waiting in _coroutines.ToList())
            {
                if (!waiting.Finished && !waiting.EndOfFrame && waiting.Ready != null && waiting.Ready() && WaitsOn(waiting, co))
                {
                    Step(waiting);
                }
            }
        }

        private static bool WaitsOn(Coroutine waiting, Coroutine finished)
        {
            var top = waiting.Stack.Count > 0 ? waiting.Stack.Peek() : null;
            return top != null && ReferenceEquals(top.Current, finished);
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in _coroutines.ToList())
            {
                if (co.Finished || co.EndOfFrame != endOfFrame) continue;
                if (co.Owner.IsDestroyed || !co.Owner.gameObject.activeInHierarchy)
                {
                    Finish(co);
                    continue;
                }
                if (co.Ready == null || co.Ready()) Step(co);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.Owner == owner) Stop(routine);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in _coroutines.Where(c => c.Owner == owner).ToList()) Stop(co);
        }

        private static void Stop(Coroutine co)
        {
            co.Finished = true;
            _coroutines.Remove(co);
        }

        #endregion

        #region Invokes

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            _invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time.time + delay });
        }

        internal static void CancelInvokes(MonoBehaviour owner)
        {
            _invokes.RemoveAll(i => i.Owner == owner);
        }

        private static void RunInvokes()
        {
            foreach (var entry in _invokes.ToList())
            {
                if (!_invokes.Contains(entry) || entry.Due > Time.time + 1e-5f) continue;
                _invokes.Remove(entry);
                if (!entry.Owner.IsDestroyed) InvokeMessage(entry.Owner, entry.Method, null);
            }
        }

        #endregion
    }
}
