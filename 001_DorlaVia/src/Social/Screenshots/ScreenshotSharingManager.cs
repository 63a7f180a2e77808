/*
 * Captures the screen to a file and opens the native share dialog with it, one request at a time.
 * ShareScreenshot validates the request and starts a coroutine. The coroutine dispatches
 * SignalEnteringPhotoMode, captures after the frame is rendered, waits for the file and shares it.
 * It then waits for the app to regain focus before dispatching SignalLeavingPhotoMode and calling
 * the callback. _isProcessing blocks overlapping requests, and OnApplicationFocus keeps _hasFocus
 * current.
 */
using strange.extensions.signal.impl;
using System;
using System.Collections;
using UnityEngine;
using DorlaVia.Utils;

namespace DorlaVia.Social.Screenshots
{
    public class ScreenshotSharingManager:Singleton<ScreenshotSharingManager>
    {
        /// <summary>
        /// A supersize factor of 1 captures at the screen's own resolution.
        /// </summary>
        const int SuperSize = 1;
        
        internal Signal SignalEnteringPhotoMode { get; } = new Signal();
        internal Signal SignalLeavingPhotoMode { get; } = new Signal();

        private bool _isProcessing;
        private bool _hasFocus = true;

        public void ShareScreenshot(ScreenshotContext context, Action callbackOnFinished=null)
        {
            // Rejected requests still invoke the callback, so callers are not left waiting.
            if (context == null || string.IsNullOrEmpty(context.Filename))
            {
                Debug.LogError("Invalid context!");
                callbackOnFinished?.Invoke();
                return;
            }

            if (_isProcessing)
            {
                Debug.LogError("[ScreenshotSharingManager] Already in the process of sharing a screenshot!");
                callbackOnFinished?.Invoke();
                return;
            }
            
            StartCoroutine(ShareScreenshotCoroutine(context, callbackOnFinished));
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            _hasFocus = hasFocus;
        }

        private IEnumerator ShareScreenshotCoroutine(ScreenshotContext context, Action callbackOnFinished)
        {
            _isProcessing = true;
            SignalEnteringPhotoMode.Dispatch();
            // Waiting for the end of the frame lets the UI changes made by entering-signal
            // listeners be rendered before capture.
            yield return new WaitForEndOfFrame();
            
            // Given a relative name, CaptureScreenshot writes under the persistent data path on
            // mobile platforms, which is where this path points.
            var filepath = System.IO.Path.Combine(Application.persistentDataPath, context.Filename);
            Debug.LogFormat("[ScreenshotSharingManager] Saving screenshot at '{0}'...", filepath);
            try
            {
                ScreenCapture.CaptureScreenshot(context.Filename, SuperSize);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("[ScreenshotSharingManager] Failed to capture screenshot. " + e);
                SignalLeavingPhotoMode.Dispatch();
                _isProcessing = false;
                callbackOnFinished?.Invoke();
                yield break;
            }
            
            // The capture is written after the frame ends, so the coroutine yields a frame and
            // then waits on the file through WaitForFile.
            yield return null;
            yield return new Utils.WaitForFile(filepath, 5);
            // A null result from IsFileLocked is taken to mean the file is accessible. Otherwise
            // sharing is skipped, but the cleanup below still runs.
            if (Utils.FileHelper.IsFileLocked(filepath) == null)
            {
                Debug.LogFormat("[ScreenshotSharingManager] Screenshot successfully saved!");
                var shareOptions = new NativeShare();
                shareOptions.AddFile(filepath, "image/jpeg");
                shareOptions.SetSubject(context.Title);
                shareOptions.SetText(context.Body);
                shareOptions.SetTitle(context.ChooserMessage);
                shareOptions.Share();
            }
            else
            {
                Debug.LogErrorFormat("[ScreenshotSharingManager] Screenshot file could not be accessed!");
            }

            // The share dialog takes focus from the app. Waiting one real-time second and then for
            // focus to return keeps photo mode on until the player comes back.
            yield return new WaitForSecondsRealtime(1);
            yield return new WaitUntil(() => _hasFocus);
            
            SignalLeavingPhotoMode.Dispatch();
            _isProcessing = false;
            callbackOnFinished?.Invoke();
        }
    }
}
