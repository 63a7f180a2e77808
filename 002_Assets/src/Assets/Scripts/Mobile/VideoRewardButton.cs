using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data.ConditionalReward;
using DorlaVia.Adverts;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mobile
{
    /// <summary>
    /// Base of the buttons that give a reward for a watched rewarded video. A click shows the video
    /// of VideoID through the ad manager; only a completed watch of that video calls OnRewarded,
    /// once, and a skipped one leaves the button ready again. The button shows only while a video
    /// can be shown.
    /// </summary>
    public class VideoRewardButton : MonoBehaviour
    {
        /// <summary>
        /// The ad placement that this button shows and whose result it waits for.
        /// </summary>
        public string VideoID = "VideoReward";

        public Button VideoButton;
        public CurrencyDisplay CurrencyDisplay;
        public MultiReward MultiReward;

        /// <summary>
        /// Lets the button switch itself on when a video becomes ready later.
        /// </summary>
        public bool AutoActivateSelfAllowed;

        /// <summary>
        /// Makes the button not interactable from the click until the video's result.
        /// </summary>
        public bool onClickDisable;

        /// <summary>
        /// The video was watched and the reward given.
        /// </summary>
        protected bool _rewarded;

        /// <summary>
        /// A video was started from this button and its result has not come yet.
        /// </summary>
        protected bool _rewardPending;

        protected virtual void OnEnable()
        {
            if (VideoButton != null)
            {
                VideoButton.onClick.AddListener(OnVideoButtonClicked);
            }

            AAdsManager adsManager = Singleton<AAdsManager>.Instance;
            if (adsManager != null)
            {
                adsManager.OnRewardedVideoAvailabilityChangeSignal.AddListener(OnVideoAvailabilityChange);
                adsManager.OnRewardedVideoResultSignal.AddListener(OnRewardedVideoResult);
            }

            UpdateVideoButton();
        }

        protected virtual void OnDisable()
        {
            if (VideoButton != null)
            {
                VideoButton.onClick.RemoveListener(OnVideoButtonClicked);
            }

            // The ads manager may already be gone during shutdown.
            AAdsManager adsManager = Singleton<AAdsManager>.Instance;
            if (adsManager != null)
            {
                adsManager.OnRewardedVideoAvailabilityChangeSignal.RemoveListener(OnVideoAvailabilityChange);
                adsManager.OnRewardedVideoResultSignal.RemoveListener(OnRewardedVideoResult);
            }
        }

        /// <summary>
        /// True while a rewarded video can be shown: the ad manager has one ready and videos are
        /// not turned off.
        /// </summary>
        public virtual bool CanBeActivated()
        {
            AAdsManager adsManager = Singleton<AAdsManager>.Instance;
            return adsManager != null && !adsManager.IsRewardedVideoTurnedOff && adsManager.IsRewardedVideoReady;
        }

        /// <summary>
        /// Switches the button on if a video can be shown; reset makes a button that was already
        /// rewarded offer its video again.
        /// </summary>
        public virtual void ActivateIfReady(bool reset)
        {
            if (reset)
            {
                _rewarded = false;
                _rewardPending = false;
            }

            UpdateVideoButton(true);
        }

        /// <summary>
        /// Shows the button while it can be activated and hides it otherwise; with selfActivate the
        /// button's own object is switched on too when it can be activated.
        /// </summary>
        protected virtual void UpdateVideoButton(bool selfActivate = false)
        {
            bool canBeActivated = CanBeActivated();

            if (selfActivate && canBeActivated && !gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            if (VideoButton != null)
            {
                VideoButton.gameObject.SetActive(canBeActivated || _rewardPending);
            }
        }

        /// <summary>
        /// Starts the video; false when the ad manager could not show one.
        /// </summary>
        protected virtual bool OnVideoClicked()
        {
            AAdsManager adsManager = Singleton<AAdsManager>.Instance;
            if (adsManager == null || _rewardPending)
            {
                return false;
            }

            _rewardPending = true;
            if (onClickDisable)
            {
                SetInteractable(false);
            }

            if (!adsManager.ShowRewardedVideoIfReady(VideoID))
            {
                Debug.Log("[VideoRewardButton] No video to show for " + VideoID);
                _rewardPending = false;
                SetInteractable(true);
                UpdateVideoButton();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs once for a completed watch; subclasses give their reward here.
        /// </summary>
        protected virtual void OnRewarded()
        {
            _rewarded = true;
            UpdateVideoButton();
        }

        public void SetInteractable(bool interactable)
        {
            if (VideoButton != null)
            {
                VideoButton.interactable = interactable;
            }
        }

        private void OnVideoButtonClicked()
        {
            OnVideoClicked();
        }

        private void OnVideoAvailabilityChange(bool ready)
        {
            UpdateVideoButton(AutoActivateSelfAllowed);
        }

        private void OnRewardedVideoResult(string videoID, bool completed)
        {
            if (!_rewardPending || videoID != VideoID)
            {
                return;
            }

            _rewardPending = false;
            SetInteractable(true);

            if (completed)
            {
                OnRewarded();
            }
            else
            {
                UpdateVideoButton();
            }
        }
    }
}
