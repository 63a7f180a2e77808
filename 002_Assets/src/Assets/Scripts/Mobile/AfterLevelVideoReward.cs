/*
 * Handles the video-reward button shown after a level ends. When the ad reward arrives, it grants
 * the displayed currency amount again and doubles the shown figure. It also raises the saved
 * skip-ad counter up to a cap and reports the watch to PlayFab and Firebase. The button's
 * visibility follows CanBeActivated, which stays false after a reward has been given or while hide
 * is set.
 */
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Managers;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Server.Playfab;
using DorlaVia.Timer;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Assets.Scripts.Mobile
{
    public class AfterLevelVideoReward : VideoRewardButton
    {
        public int NumOfMatchesRequired;
        public bool hide;
        /// <summary>
        /// Returns false before consulting the base class when self-activation is off, a reward was
        /// already given, or hide is set.
        /// </summary>
        public override bool CanBeActivated()
        {
            if (!AutoActivateSelfAllowed || _rewarded || hide)
            {
                return false;
            }

            return base.CanBeActivated();
        }

        public override void ActivateIfReady(bool reset)
        {
            // Allowing self-activation before the base call lets the first check in CanBeActivated
            // pass during base activation.
            AutoActivateSelfAllowed = true;
            onClickDisable = true;
            if (onClickDisable)
            {
                SetInteractable(true);
            }
            base.ActivateIfReady(reset);
        }

        [ContextMenu("OnDebugRewarded")]
        public void DebugReward()
        {
            OnRewarded();
        }

        /// <summary>
        /// The selfActivate argument is not used here; VideoButton's active state comes only from
        /// CanBeActivated, and an unassigned VideoButton is skipped.
        /// </summary>
        protected override void UpdateVideoButton(bool selfActivate = false)
        {
            if (CanBeActivated())
            {
                if (VideoButton)
                {
                    VideoButton.gameObject.SetActive(true);
                }
            }
            else
            {
                if (VideoButton)
                {
                    VideoButton.gameObject.SetActive(false);
                }
            }
        }

        protected override void OnRewarded()
        {
            base.OnRewarded();

            if (CurrencyDisplay)
            {
                // The displayed amount is granted again and the display is set to twice that
                // amount, e.g. 50 coins grants another 50 and the display shows 100.
                Currency.Instance.AddCurrency(CurrencyDisplay.CurrentCurrencyID, CurrencyDisplay.Amount);
                CurrencyDisplay.SetCurrency(2 * CurrencyDisplay.Amount);
            }
            // The counter is clamped to MaxSkippedAds, e.g. SkipAd 2, AddSkipAdOnWatch 1 and a max
            // of 3 give 3, and a further watch keeps it at 3.
            GlobalData.ApplicationDataTemporary.SkipAd = Mathf.Min(GlobalData.ApplicationDataTemporary.SkipAd + GlobalData.ApplicationDataLoaded.AddSkipAdOnWatch, 
                GlobalData.ApplicationDataLoaded.MaxSkippedAds);
            Singleton<PlayfabManager>.Instance.UseVideoAdDouble();
            // The level screen counts as a completed level; any other current screen is logged as
            // a failed level.
            FirebaseManager.LogVideoAdWatch(
                ScreenMgr.CurrentScreenID == ScreenIDs.LEVEL_SCREEN
                    ? FirebaseManager.VideoAdWatchContext.AfterLevelComplete
                    : FirebaseManager.VideoAdWatchContext.AfterLevelFail);
        }
    }
}
