/*
 * Hosts the non-MonoBehaviour managers on one persistent object and forwards engine callbacks to
 * them. RegisterManager sorts a manager into the update and pause lists by the handler interfaces
 * it implements, and subscribes to its end-of-frame toggle event. UnregisterManager undoes all
 * three. Update and pause calls walk their lists backwards. End-of-frame calls run from a single
 * coroutine, which starts when a handler turns its callback on and stops once the list is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DorlaVia.Utils.GlobalManager
{
    /// <summary>
    /// Host of the game's global managers that are not MonoBehaviours (such as the SavingManager).
    /// A registered manager gets the engine's Update, application pause and end-of-frame calls
    /// through the handler interfaces that it implements; end of frame only while it asks for it.
    /// </summary>
    public class AGame : Singleton<AGame>
    {
        private readonly List<IUpdateHandler> _updateHandlers = new List<IUpdateHandler>();
        private readonly List<IApplicationPauseHandler> _pauseHandlers = new List<IApplicationPauseHandler>();
        private readonly List<IOnEndOfFrameHandler> _endOfFrameHandlers = new List<IOnEndOfFrameHandler>();
        private Coroutine _endOfFrameCoroutine;

        protected AGame() { }

        protected override void Initialize()
        {
            base.Initialize();
            // Instance already keeps an object it creates, but a host placed in a scene would
            // otherwise be destroyed on the next scene load, along with every registration.
            DontDestroyOnLoad(gameObject);
        }

        public void RegisterManager<T>(T manager) where T : class
        {
            var updateHandler = manager as IUpdateHandler;
            // The Contains check means registering the same manager twice does not make its Update
            // run twice per frame.
            if (updateHandler != null && !_updateHandlers.Contains(updateHandler))
            {
                _updateHandlers.Add(updateHandler);
            }

            var pauseHandler = manager as IApplicationPauseHandler;
            if (pauseHandler != null && !_pauseHandlers.Contains(pauseHandler))
            {
                _pauseHandlers.Add(pauseHandler);
            }

            var endOfFrameHandler = manager as IOnEndOfFrameHandler;
            if (endOfFrameHandler != null)
            {
                endOfFrameHandler.OnEndOfFrameCallbackChange += OnEndOfFrameCallbackChange;
                // The handler's current flag is applied at once, so a manager that already wants
                // end-of-frame calls when it registers is added and the loop starts.
                OnEndOfFrameCallbackChange(endOfFrameHandler, endOfFrameHandler.EndOfFrameCallbackEnabled);
            }
        }

        public void UnregisterManager<T>(T manager) where T : class
        {
            var updateHandler = manager as IUpdateHandler;
            if (updateHandler != null)
            {
                _updateHandlers.Remove(updateHandler);
            }

            var pauseHandler = manager as IApplicationPauseHandler;
            if (pauseHandler != null)
            {
                _pauseHandlers.Remove(pauseHandler);
            }

            var endOfFrameHandler = manager as IOnEndOfFrameHandler;
            if (endOfFrameHandler != null)
            {
                endOfFrameHandler.OnEndOfFrameCallbackChange -= OnEndOfFrameCallbackChange;
                _endOfFrameHandlers.Remove(endOfFrameHandler);
            }
        }

        private void Update()
        {
            // Backwards, so that a manager may unregister itself from its Update.
            for (var i = _updateHandlers.Count - 1; i >= 0; i--)
            {
                // If a handler's Update unregisters others, Count can drop below i. For example,
                // with three handlers, if the one at index 2 removes the other two, then i = 1 is
                // skipped because Count is 1.
                if (i < _updateHandlers.Count)
                {
                    _updateHandlers[i].Update();
                }
            }
        }

        private void OnApplicationPause(bool paused)
        {
            for (var i = _pauseHandlers.Count - 1; i >= 0; i--)
            {
                if (i < _pauseHandlers.Count)
                {
                    _pauseHandlers[i].OnApplicationPause(paused);
                }
            }
        }

        private void OnEndOfFrameCallbackChange(object sender, bool enabled)
        {
            var handler = (IOnEndOfFrameHandler)sender;

            if (!enabled)
            {
                _endOfFrameHandlers.Remove(handler);
                return;
            }

            if (!_endOfFrameHandlers.Contains(handler))
            {
                _endOfFrameHandlers.Add(handler);
            }

            // At most one loop runs; the field is reset to null when the loop ends, so a later
            // enable starts a fresh one.
            if (_endOfFrameCoroutine == null)
            {
                _endOfFrameCoroutine = StartCoroutine(EndOfFrameLoop());
            }
        }

        /// <summary>
        /// Runs while some manager wants the end-of-frame call.
        /// </summary>
        private IEnumerator EndOfFrameLoop()
        {
            var endOfFrame = new WaitForEndOfFrame();

            while (_endOfFrameHandlers.Count > 0)
            {
                yield return endOfFrame;

                // A copy: a manager usually turns its callback off from OnEndOfFrame.
                var handlers = _endOfFrameHandlers.ToArray();
                for (var i = 0; i < handlers.Length; i++)
                {
                    // The flag is checked again because a handler called earlier in this pass may
                    // have turned this one off.
                    if (handlers[i].EndOfFrameCallbackEnabled)
                    {
                        handlers[i].OnEndOfFrame();
                    }
                }
            }

            // Reached once the last handler has turned its callback off or unregistered, and the
            // list is empty at the loop check.
            _endOfFrameCoroutine = null;
        }
    }
}
