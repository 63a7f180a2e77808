/*
 * Pays the free offer's currency either as offered or multiplied after a rewarded video, then
 * closes. PrepareToOpenWindow stores the context that every later step reads, so it must run
 * before any button press or video result is handled. The button and ad-result listeners are added
 * on enable and removed on disable, so only an enabled window reacts to a video result. Both
 * payment paths end in GiveReward, which adds the currency, sends the event and closes the window.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Timers;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Adverts;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// The free currency window of the shop's free offer, opened with a FreeOfferContex. Claim
    /// gives the offered amount; a completed rewarded video gives it times the context's
    /// multiplier. Either way the window sends GameEventID up, so the shop restarts the offer's
    /// countdown, and closes.
    /// </summary>
    public class SingleRewardWindowController : WindowControllerExtended
    {
        public static string GameEventID = "singleRewardTaken";

        [Space(10)]
        public CurrencyDisplay RewardDisplay;
        public CurrencyDisplay VideoRewardDisplay;
        public Button ClaimButton;
        public Button VideoButton;

        private FreeOfferContex _context;
        /// <summary>
        /// Placement ID sent with the video request and matched against each result, so results
        /// from other placements are ignored.
        /// </summary>
        private const string FreeOfferVideoID = "FreeOfferDouble";

        public override void PrepareToOpenWindow(object context)
        {
            // A direct cast, so a context of another type throws here; a null context passes the
            // cast but then fails at _context.Amount.
            _context = (FreeOfferContex)context;

            if (RewardDisplay != null)
            {
                RewardDisplay.SetCurrency(_context.Amount);
            }

            if (VideoRewardDisplay != null)
            {
                VideoRewardDisplay.SetCurrency(GetVideoReward());
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            ClaimButton.onClick.AddListener(OnClaimClicked);
            VideoButton.onClick.AddListener(OnVideoClicked);
            Singleton<AAdsManager>.Instance.OnRewardedVideoResultSignal.AddListener(OnVideoCompleted);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            ClaimButton.onClick.RemoveListener(OnClaimClicked);
            VideoButton.onClick.RemoveListener(OnVideoClicked);
            // Unlike in OnEnable, the ad manager is null-checked here, so disabling does not fail
            // when it is gone.
            if (Singleton<AAdsManager>.Instance != null)
            {
                Singleton<AAdsManager>.Instance.OnRewardedVideoResultSignal.RemoveListener(OnVideoCompleted);
            }
        }

        private CurrencyAmount GetVideoReward()
        {
            // Example: 50 of a currency with a multiplier of 2 gives 100 of the same currency, and
            // a multiplier of 0 shows and gives nothing.
            return new CurrencyAmount(_context.Amount.ID, _context.Amount.Value * _context.VideoMultiplier);
        }

        private void OnClaimClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            GiveReward(_context.Amount);
        }

        private void OnVideoClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // When no video is ready nothing happens, and the window stays open so the button can
            // be pressed again.
            if (Singleton<AAdsManager>.Instance.IsRewardedVideoReady)
            {
                Singleton<PlayfabManager>.Instance.PreventNextResyncOnUnpause();
                Singleton<AAdsManager>.Instance.ShowRewardedVideoIfReady(FreeOfferVideoID);
            }
        }

        /// <summary>
        /// Only a completed video of this offer pays; other results leave the window open.
        /// </summary>
        private void OnVideoCompleted(string locationID, bool completed)
        {
            if (locationID == FreeOfferVideoID && completed)
            {
                FirebaseManager.LogVideoAdWatch(FirebaseManager.VideoAdWatchContext.FreeOfferDouble);
                Singleton<PlayfabManager>.Instance.LogUseVideoReward();
                GiveReward(GetVideoReward());
            }
        }

        private void GiveReward(CurrencyAmount reward)
        {
            Currency.Instance.AddCurrency(reward);
            SendGameEvent(GameEventID);
            CloseWindow();
        }
    }
}
