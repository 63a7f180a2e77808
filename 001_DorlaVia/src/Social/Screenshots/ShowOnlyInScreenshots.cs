/*
 * Hides a CanvasGroup except during the screenshot manager's photo mode. Awake saves the authored
 * alpha and sets it to 0. Entering photo mode restores that alpha and subscribes to the leaving
 * signal for that session only, and leaving unsubscribes and hides the group again.
 */
using UnityEngine;

namespace DorlaVia.Social.Screenshots
{
    [RequireComponent(typeof(CanvasGroup))]
    public class ShowOnlyInScreenshots: MonoBehaviour
    {
        private float _alphaToRestore;
        private CanvasGroup _canvasGroup;

        private void Awake()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            _alphaToRestore = _canvasGroup.alpha;
            _canvasGroup.alpha = 0;
        }

        /// <summary>
        /// The entering subscription follows the enabled state, so a disabled object is not shown
        /// in screenshots.
        /// </summary>
        private void OnEnable()
        {
            if (ScreenshotSharingManager.Instance != null)
            {
                ScreenshotSharingManager.Instance.SignalEnteringPhotoMode.AddListener(OnEnteringPhotoMode);
            }
        }

        private void OnDisable()
        {
            if (ScreenshotSharingManager.Instance != null)
            {
                ScreenshotSharingManager.Instance.SignalEnteringPhotoMode.RemoveListener(OnEnteringPhotoMode);
            }
        }

        private void OnEnteringPhotoMode()
        {
            if (ScreenshotSharingManager.Instance != null)
            {
                _canvasGroup.alpha = _alphaToRestore;
                // This listener is added on each entry and removed in OnLeavingPhotoMode, so it is
                // registered only while photo mode lasts.
                ScreenshotSharingManager.Instance.SignalLeavingPhotoMode.AddListener(OnLeavingPhotoMode);
            }
        }
        
        private void OnLeavingPhotoMode()
        {
            if (ScreenshotSharingManager.Instance != null)
            {
                ScreenshotSharingManager.Instance.SignalLeavingPhotoMode.RemoveListener(OnLeavingPhotoMode);
            }

            // Alpha is reset even when the manager no longer exists.
            _canvasGroup.alpha = 0;
        }
    }
}
