/*
 * Wires the revive offer's buy, video and close buttons, plus the shared rewarded-video result
 * signal, while the window is enabled. PrepareToOpenWindow must run first: it sets the info,
 * resets its Result and reads the revive price shown on the buy button. Buying spends that price
 * and closes with Revived. The video button only asks the ads manager to play a video under this
 * offer's location ID; the revive happens later, when OnVideoCompleted receives that result.
 * Closing sets Declined before returning the info.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Adverts;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using static Assets.Scripts.Core.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// Offer shown when a campaign match is lost: the player revives for the revive price or for a
    /// rewarded video. The window closes with its info, whose Result says whether the player
    /// revived; closing without either returns Declined.
    /// </summary>
    public class ReviveOfferWindowController : WindowControllerExtended
    {
        public enum ReviveOfferResult
        {
            Declined,
            Revived
        }

        /// <summary>
        /// Passed in as the open context and returned on close. The match keeps it between
        /// offers.
        /// </summary>
        public class ReviveOfferInfo
        {
            public ReviveOfferResult Result;
        }

        [Space(10)]
        public Button BuyButton;
        public CurrencyDisplay BuyButtonDisplay;
        public Button VideoButton;
        public Button CloseButton;

        private ReviveOfferInfo _info;
        private CurrencyAmount _currentPrice;
        /// <summary>
        /// The video is shown under this ID, and OnVideoCompleted checks for it, because other
        /// windows' video results arrive on the same signal.
        /// </summary>
        private const string ReviveOfferVideoID = "reviveOfferVideo";

        public override void PrepareToOpenWindow(object context)
        {
            // A missing or wrong-typed context gets a fresh info, so a close always returns an
            // info object.
            _info = context as ReviveOfferInfo ?? new ReviveOfferInfo();
            // The info is kept between offers, so a Revived left from an earlier offer would carry
            // over without this reset.
            _info.Result = ReviveOfferResult.Declined;
            // The price is read on each opening, so the buy button's display, the currency check
            // and the spend all use the same amount.
            _currentPrice = Currency.GetPrice(PriceNames.RevivePrice);

            if (BuyButtonDisplay != null)
            {
                BuyButtonDisplay.SetCurrency(_currentPrice);
            }
        }

        public override void OnWindowOpened()
        {
            base.OnWindowOpened();

            FirebaseManager.LogNewScreen(WindowID.ReviveOffer, FirebaseManager.PuppetScreenClass.Gameplay);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            BuyButton.onClick.AddListener(OnBuyClicked);
            VideoButton.onClick.AddListener(OnVideoClicked);
            CloseButton.onClick.AddListener(OnCloseClicked);
            Singleton<AAdsManager>.Instance.OnRewardedVideoResultSignal.AddListener(OnVideoCompleted);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            BuyButton.onClick.RemoveListener(OnBuyClicked);
            VideoButton.onClick.RemoveListener(OnVideoClicked);
            CloseButton.onClick.RemoveListener(OnCloseClicked);
            // The ads singleton is checked here because, unlike in OnEnable, it may already be
            // gone when the window is disabled.
            if (Singleton<AAdsManager>.Instance != null)
            {
                Singleton<AAdsManager>.Instance.OnRewardedVideoResultSignal.RemoveListener(OnVideoCompleted);
            }
        }

        /// <summary>
        /// Without enough currency the shop opens on its diamonds tab and the offer stays open.
        /// </summary>
        private void OnBuyClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            if (!Currency.Instance.HasEnoughCurrency(_currentPrice))
            {
                WindowExt.ShowShop(GetOpenedWindowDetail(), NewShopWindowController.Tab.Diamonds);
                return;
            }

            // The currency is spent before Result is set and the window closed, so the returned
            // Revived always follows a paid price.
            Currency.Instance.SpendCurrency(_currentPrice);
            FirebaseManager.LogVirtualCurrencySpend(FirebaseManager.CurrencySpendContext.ReviveOffer,
                                                    "revive_offer",
                                                    _currentPrice.ID,
                                                    _currentPrice.Value);
            _info.Result = ReviveOfferResult.Revived;
            CloseWindow(_info);
        }

        private void OnVideoClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // With no video ready, the tap does nothing and the offer stays open.
            if (Singleton<AAdsManager>.Instance.IsRewardedVideoReady)
            {
                Singleton<PlayfabManager>.Instance.PreventNextResyncOnUnpause();
                Singleton<AAdsManager>.Instance.ShowRewardedVideoIfReady(ReviveOfferVideoID);
            }
        }

        /// <summary>
        /// Only a completed video of this offer revives; other results leave the window open.
        /// </summary>
        private void OnVideoCompleted(string locationID, bool completed)
        {
            if (locationID == ReviveOfferVideoID && completed)
            {
                FirebaseManager.LogVideoAdWatch(FirebaseManager.VideoAdWatchContext.ReviveOffer);
                Singleton<PlayfabManager>.Instance.LogUseVideoReward();
                _info.Result = ReviveOfferResult.Revived;
                CloseWindow(_info);
            }
        }

        private void OnCloseClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // This still sets Declined, even though the reset on opening already did, so any close
            // through this button returns Declined.
            _info.Result = ReviveOfferResult.Declined;
            CloseWindow(_info);
        }
    }
}
