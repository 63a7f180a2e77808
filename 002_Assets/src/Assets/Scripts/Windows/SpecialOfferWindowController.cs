using System;
using Assets.Scripts.Data;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Graphic.Offers;
using Assets.Scripts.Timers;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Purchasing;
using DorlaVia.Server.Playfab;
using DorlaVia.Timer;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using static Assets.Scripts.Core.Game;
using static Assets.Scripts.Playfab.ServerSpecialOfferManager;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// The special offer window. It is opened with the local offer pack that OfferManager picked
    /// (a RewardPack), or from the offer button with an OfferWrapper that also carries the
    /// server's offers. A local offer shown while no offer countdown runs starts the countdown
    /// for its hours; the pack is bought through the store with the pack's ID as product ID, and
    /// its reward is applied by the store's purchase reward. Once bought, the window closes and
    /// sends SpecialOfferEventID up with the screen the pack returns to. The server offer button
    /// opens it with one ServerSpecialOffer. Each server offer is shown by the display of its
    /// type; the card and chest displays buy by themselves, the coin multiplier and no chest
    /// timers offers through the window's buy button, the same way (diamonds, through the
    /// server). Too few diamonds open SingleOfferWindowDef for the shortfall. A shown server
    /// offer's countdown ending (run out, or expired once bought) closes the window.
    /// </summary>
    public class SpecialOfferWindowController : WindowControllerExtended
    {
        public static string SpecialOfferEventID = "specialOfferBought";

        [Space(10)]
        public WindowDefinition SingleOfferWindowDef;

        [Header("Local offer")]
        public GameObject ActualOfferRoot;
        public OfferItem[] OfferItems;
        public TextMeshProUGUI DiscountText;
        public PurchaseButton PurchaseButton;

        [Header("Server offers")]
        public CardOfferDisplay CardOfferDisplay;
        public ChestOfferDisplay ChestOfferDisplay;
        public CoinsIncomeOfferDisplay CoinsIncomeOfferDisplay;
        public NoChestTimersOfferDisplay NoChestTimersOfferDisplay;
        public Button ServerOfferBuyButton;

        [Space(5)]
        public Button CloseButton;

        private RewardPack _offer;
        private ServerSpecialOffer _serverOffer;
        private readonly List<TimerController> _serverOfferTimers = new List<TimerController>();

        public override void PrepareToOpenWindow(object context)
        {
            List<ServerSpecialOffer> serverOffers = null;
            OfferWrapper wrapper = context as OfferWrapper;
            if (wrapper != null)
            {
                _offer = wrapper.ActualOffer;
                serverOffers = wrapper.ServerOffers;
            }
            else if (context is ServerSpecialOffer)
            {
                _offer = null;
                serverOffers = new List<ServerSpecialOffer> { (ServerSpecialOffer)context };
            }
            else
            {
                _offer = context as RewardPack;
            }

            // A newly picked offer starts its countdown here; while it runs, the offer button
            // brings the same offer back and no new one is picked.
            if (_offer != null && !OfferManager.Instance.RewardTimerRunning)
            {
                OfferManager.SpecialOfferTimerRef.RunTimer(_offer.HourDuration, _offer.ID);
            }

            ShowActualOffer();
            ShowServerOffers(serverOffers);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            if (CloseButton != null)
            {
                CloseButton.onClick.AddListener(OnCloseClicked);
            }

            if (ServerOfferBuyButton != null)
            {
                ServerOfferBuyButton.onClick.AddListener(OnServerOfferBuyClicked);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (CloseButton != null)
            {
                CloseButton.onClick.RemoveListener(OnCloseClicked);
            }

            if (ServerOfferBuyButton != null)
            {
                ServerOfferBuyButton.onClick.RemoveListener(OnServerOfferBuyClicked);
            }
        }

        public override void OnWindowClosed(bool onPreload)
        {
            base.OnWindowClosed(onPreload);
            foreach (TimerController timer in _serverOfferTimers)
            {
                timer.SignalOnTimerStateChange.RemoveListener(OnServerOfferTimerStateChange);
            }
            _serverOfferTimers.Clear();
        }

        /// <summary>
        /// Wired to the purchase button's validation result, as the piggy bank's is.
        /// </summary>
        public void OnPurchaseVerified(Product product, bool successful, string failureReason)
        {
            if (!successful || _offer == null)
            {
                return;
            }

            string returnScreen = _offer.AfterPurchaseReturn.ToStringID();
            CloseWindow();
            SendGameEvent(SpecialOfferEventID, returnScreen);
        }

        private void ShowActualOffer()
        {
            if (ActualOfferRoot != null)
            {
                ActualOfferRoot.SetActive(_offer != null);
            }

            if (_offer == null)
            {
                return;
            }

            if (PurchaseButton != null)
            {
                PurchaseButton.ProductID = _offer.ID;
            }

            if (DiscountText != null)
            {
                DiscountText.text = "-" + _offer.PercentDiscount + "%";
            }

            if (OfferItems != null)
            {
                for (int i = 0; i < OfferItems.Length; i++)
                {
                    bool shown = _offer.Rewards != null && i < _offer.Rewards.Length;
                    OfferItems[i].gameObject.SetActive(shown);
                    if (shown)
                    {
                        OfferItems[i].InitializeItem(_offer.Rewards[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Each display shows the first server offer of its kind and hides without one. The
        /// display is switched on before it is set, because it adds its buy listener when set
        /// and removes it when disabled.
        /// </summary>
        private void ShowServerOffers(List<ServerSpecialOffer> serverOffers)
        {
            if (CardOfferDisplay != null)
            {
                int index = FindServerOffer(serverOffers, ServerSpecialOffer.ServerSpecialOfferType.Card, ServerSpecialOffer.ServerSpecialOfferType.TailoredCard);
                CardOfferDisplay.gameObject.SetActive(index >= 0);
                if (index >= 0)
                {
                    CardOfferDisplay.SetOffer(serverOffers[index], this, index);
                }
            }

            if (ChestOfferDisplay != null)
            {
                int index = FindServerOffer(serverOffers, ServerSpecialOffer.ServerSpecialOfferType.Chest, ServerSpecialOffer.ServerSpecialOfferType.Chest);
                ChestOfferDisplay.gameObject.SetActive(index >= 0);
                if (index >= 0)
                {
                    ChestOfferDisplay.SetOffer(serverOffers[index], this, index);
                }
            }

            // The window's buy button buys the coin multiplier offer, else the no chest timers one.
            int coinsIndex = FindServerOffer(serverOffers, ServerSpecialOffer.ServerSpecialOfferType.CoinsIncome, ServerSpecialOffer.ServerSpecialOfferType.CoinsIncome);
            int timersIndex = FindServerOffer(serverOffers, ServerSpecialOffer.ServerSpecialOfferType.NoChestTimers, ServerSpecialOffer.ServerSpecialOfferType.NoChestTimers);
            if (CoinsIncomeOfferDisplay != null)
            {
                CoinsIncomeOfferDisplay.gameObject.SetActive(coinsIndex >= 0);
                if (coinsIndex >= 0)
                {
                    CoinsIncomeOfferDisplay.SetOffer(serverOffers[coinsIndex]);
                }
            }

            if (NoChestTimersOfferDisplay != null)
            {
                NoChestTimersOfferDisplay.gameObject.SetActive(timersIndex >= 0);
                if (timersIndex >= 0)
                {
                    NoChestTimersOfferDisplay.SetOffer(serverOffers[timersIndex]);
                }
            }

            _serverOffer = coinsIndex >= 0 ? serverOffers[coinsIndex] : timersIndex >= 0 ? serverOffers[timersIndex] : null;
            if (ServerOfferBuyButton != null)
            {
                ServerOfferBuyButton.gameObject.SetActive(_serverOffer != null);
            }

            if (serverOffers != null && PSLTimerManager.ServerSpecialOfferTimersRef != null)
            {
                foreach (ServerSpecialOffer offer in serverOffers)
                {
                    TimerController timer = PSLTimerManager.ServerSpecialOfferTimersRef.GetRunningTimerWithID(offer.ID);
                    if (timer != null)
                    {
                        timer.SignalOnTimerStateChange.AddListener(OnServerOfferTimerStateChange);
                        _serverOfferTimers.Add(timer);
                    }
                }
            }
        }

        /// <summary>
        /// As the card and chest displays buy: the purchase signal, the server's buy (its answer
        /// applies the content), the local spend; then the offer's countdown is ended.
        /// </summary>
        private void OnServerOfferBuyClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            long diamonds = Currency.Instance.GetCurrency(CurrencyID.Diamonds);
            if (diamonds < _serverOffer.Price.To)
            {
                if (SingleOfferWindowDef != null)
                    WindowMgr.OpenWindow(SingleOfferWindowDef, this, new CurrencyAmount(CurrencyID.Diamonds, _serverOffer.Price.To - diamonds));
                return;
            }

            Singleton<PlayfabManager>.Instance.OnServerOfferBought.Dispatch(_serverOffer.ID, _serverOffer.Price.To);
            Singleton<PlayfabManager>.Instance.BuySpecialOffer(_serverOffer.ID);
            Currency.Instance.SpendCurrencyLocal(new CurrencyAmount(CurrencyID.Diamonds, _serverOffer.Price.To));
            GlobalData.ApplicationData.ServerOfferLastShownTime = DateTime.Now;
            GlobalData.ApplicationDS.Save();

            TimerController timer = PSLTimerManager.ServerSpecialOfferTimersRef.GetRunningTimerWithID(_serverOffer.ID);
            if (timer != null)
                timer.ExpireTimer();
        }

        private void OnServerOfferTimerStateChange(TimerController.TimerState state)
        {
            if (state == TimerController.TimerState.Expired)
            {
                CloseWindow();
            }
        }

        private static int FindServerOffer(List<ServerSpecialOffer> serverOffers, ServerSpecialOffer.ServerSpecialOfferType type, ServerSpecialOffer.ServerSpecialOfferType otherType)
        {
            if (serverOffers == null)
            {
                return -1;
            }

            for (int i = 0; i < serverOffers.Count; i++)
            {
                if (serverOffers[i].Type == type || serverOffers[i].Type == otherType)
                {
                    return i;
                }
            }

            return -1;
        }

        private void OnCloseClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            CloseWindow();
        }
    }
}
