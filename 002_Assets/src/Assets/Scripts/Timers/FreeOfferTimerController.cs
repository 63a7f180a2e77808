/*
 * Runs the repeating free coin offer as a TimerController bound to a fixed timer ID. When its view
 * is shown, it subscribes to the reward button and to coin multiplier purchases, loads the reward
 * and video multiplier from application data, and starts a timer of FreeOfferTime only if the
 * timer manager has no timer under that ID yet. State changes swap between the claim button and
 * the countdown. The claim button opens the FreeCurrency window with a context that carries the
 * reward, the multiplier and this controller, and ResetTimer plays the coin feedback and starts a
 * fresh countdown.
 */
using System;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Mobile;
using Assets.Scripts.Utils;
using Assets.Scripts.Windows;
using DorlaVia.Timer;
using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using DorlaVia.View.Window;
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Timers
{
    public class FreeOfferTimerController : TimerController
    {
        public CurrencyAmount Reward;
        [Header("Reward Settings")]
        public static string FreeOfferTimerID = "coinsFreeOfferID";

        [Header("Public properties")]
        [Space(5)]
        public Button GetRewardButton;
        public GameObject TimerButton;
        public TextMeshProUGUI RemainingTimeText;
        public Core.Dough.View.CurrencyDisplay CurrencyText;
        public OneShotAnimInstantiator OneShotAnim;
        private static Signal _onFreeOfferObtained;
        private CurrencyAmount _currencyAmount;
        /// <summary>
        /// Starts at 5 but is overwritten from application data each time SetCurrencyAmount runs.
        /// </summary>
        private uint _videoMultiplicator = 5;

        /// <summary>
        /// Read fresh on every timer start, so a changed FreeOfferTime in the loaded data applies
        /// to the next countdown.
        /// </summary>
        private int Duration
        {
            get { return GlobalData.ApplicationDataLoaded.FreeOfferTime; }
        }

        public static Signal OnFreeOfferObtained
        {
            get
            {
                if (_onFreeOfferObtained == null) _onFreeOfferObtained = new Signal();
                return _onFreeOfferObtained;
            }
        }

        public override void OnShowView(BaseParentViewBehaviour parentView)
        {
            base.OnShowView(parentView);
            RegisterListeners();
            SetCurrencyAmount();
            SetTimerID(FreeOfferTimerID);

            // Checking the manager keeps a timer that already exists across view hides and shows
            // instead of restarting it each time.
            if (!Singleton<TimerManager>.Instance.tm.IsTimerDefined(FreeOfferTimerID))
            {
                StartTimer(Duration);
            }
        }

        public override void OnHideView(BaseParentViewBehaviour parentView)
        {
            base.OnHideView(parentView);
            UnregisterListeners();
        }

        protected override void OnStateChange(TimerState newState)
        {
            switch (newState)
            {
                case TimerState.Initial:
                case TimerState.Disabled:
                case TimerState.Expired:
                    GetRewardButton.gameObject.SetActive(true);
                    TimerButton.SetActive(false);
                    break;
                case TimerState.Active:
                    // Fires on each transition into Active; any state outside the four handled
                    // cases throws.
                    OnFreeOfferObtained.Dispatch();
                    GetRewardButton.gameObject.SetActive(false);
                    TimerButton.SetActive(true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("newState");
            }
        }

        private void RegisterListeners()
        {
            if (GetRewardButton != null)
            {
                GetRewardButton.onClick.AddListener(OnGetRewardClicked);
            }
            CoinMultiplierPurchaser.CoinMultiplierBought.AddListener(SetCurrencyAmount);
        }

        private void UnregisterListeners()
        {
            if (GetRewardButton != null)
            {
                GetRewardButton.onClick.RemoveListener(OnGetRewardClicked);
            }
            CoinMultiplierPurchaser.CoinMultiplierBought.RemoveListener(SetCurrencyAmount);
        }

        private void OnGetRewardClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            Singleton<WindowManager>.Instance
                .OpenWindow(WindowID.FreeCurrency,
                    WindowManager.GetParentWindowDetail(gameObject),
                    new FreeOfferContex(_currencyAmount, _videoMultiplicator, this));
        }

        private void SetCurrencyAmount()
        {
            // Also bound to CoinMultiplierBought, so a purchased multiplier refreshes both the
            // stored reward and the displayed amount.
            _currencyAmount = GlobalData.ApplicationDataLoaded.FreeOffer;
            _videoMultiplicator = GlobalData.ApplicationDataLoaded.FreeOfferMultiplicator;
            CurrencyText.SetCurrency(_currencyAmount);
        }

        public override void UpdateTime()
        {
            // Overrides the base tick hook to show the manager's formatted time left for the
            // current timer.
            RemainingTimeText.text = Singleton<TimerManager>.Instance.tm.GetTimerExpirationDurationFormat(CurrentTimerInfo);
        }

        public void ResetTimer()
        {
            SoundManager.PlaySFX(SoundModel.Instance.Coins);
            
            if (OneShotAnim != null)
            {
                OneShotAnim.CreateOneShotAnim();
            }
            
            // Sets the ID again so that the restart always targets the free offer timer.
            SetTimerID(FreeOfferTimerID);
            StartTimer(Duration);
        }
    }
}
