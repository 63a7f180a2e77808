/*
 * Handles chest offers with the same purchase flow. SetOffer fills the chest display, the
 * discount, and the before and after diamond prices, takes the title term from the chest's name,
 * and shows the discount objects only for a positive Discount. Buying with too few diamonds opens
 * the single-offer window for the shortfall. Otherwise it reports the purchase, spends diamonds
 * locally, and saves the last-shown time. It then expires the offer's running timer right away,
 * because there is no claim step.
 */
using System;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Objects.Chests;
using static Assets.Scripts.Playfab.ServerSpecialOfferManager;
using Assets.Scripts.Timers;
using Assets.Scripts.Windows;
using I2.Loc;
using DorlaVia.I2Utils;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Offers
{
    public class ChestOfferDisplay : MonoBehaviour
    {
        public ChestDisplay ChestDisplay;
        public TextMeshProUGUI DiscountText;
        public CurrencyDisplay PriceBefore;
        public CurrencyDisplay PriceAfter;
        public Localize Title;
        /// <summary>
        /// Toggled together: all are active when Discount &gt; 0, and all are hidden for 0 or less.
        /// </summary>
        public GameObject[] DiscountGOs;

        public Button BuyButton = null;

        private ServerSpecialOffer _offer;

        private int _offerIndex;
        private SpecialOfferWindowController _windowController;


        private void OnDisable()
        {
            // Pairs with the listener added in SetOffer, so a re-enabled panel only responds after
            // SetOffer runs again.
            if (BuyButton)
                BuyButton.onClick.RemoveListener(OnBuyClicked);
        }

        public void SetOffer(ServerSpecialOffer offer, SpecialOfferWindowController windowController = null,
            int index = -1)
        {
            _offerIndex = index;
            _windowController = windowController;
            _offer = offer;

            if (ChestDisplay)
                ChestDisplay.SetChest(offer.ChestContent);

            if (DiscountText)
                DiscountText.text = "-" + offer.Discount + "%";

            if (PriceBefore)
                PriceBefore.SetCurrency(new CurrencyAmount(CurrencyID.Diamonds, offer.Price.From));

            if (PriceAfter)
                PriceAfter.SetCurrency(new CurrencyAmount(CurrencyID.Diamonds, offer.Price.To));

            if (BuyButton)
                BuyButton.onClick.AddListener(OnBuyClicked);

            // Looks up the chest definition for the offer's content to get its localized name term
            // for the title.
            var chest = Data.SoccerCurrency.SoccerInstance.GetChest(offer.ChestContent);
            if (Title)
                Title.Term = chest.NameTerm.Term;
            if (DiscountGOs != null)
                foreach (var discountGo in DiscountGOs)
                    discountGo.SetActive(offer.Discount > 0);
        }

        private void OnBuyClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            // Same affordability rule as card offers. For example, 250 diamonds against a price of
            // 300 opens the single-offer window asking for 50.
            if (Currency.Instance.GetCurrency(CurrencyID.Diamonds) < _offer.Price.To)
            {
                if (_windowController != null && _windowController.SingleOfferWindowDef != null)
                    WindowMgr.OpenWindow(_windowController.SingleOfferWindowDef, _windowController,
                        new CurrencyAmount(CurrencyID.Diamonds,
                            _offer.Price.To - Currency.Instance.GetCurrency(CurrencyID.Diamonds)));
                return;
            }


            // The purchase is dispatched and sent to the server before diamonds are spent locally
            // and the last-shown time is saved.
            Singleton<global::DorlaVia.Server.Playfab.PlayfabManager>.Instance.OnServerOfferBought.Dispatch(_offer.ID,
                _offer.Price.To);
            Singleton<global::DorlaVia.Server.Playfab.PlayfabManager>.Instance.BuySpecialOffer(_offer.ID);
            Core.Dough.Currency.Instance.SpendCurrencyLocal(
                new CurrencyAmount(CurrencyID.Diamonds, _offer.Price.To));
            GlobalData.ApplicationData.ServerOfferLastShownTime = DateTime.Now;
            GlobalData.ApplicationDS.Save();
            if (_offer.Type == ServerSpecialOffer.ServerSpecialOfferType.Chest) ChestOfferBought();

            // Unlike card offers, the timer expires right after purchase rather than on a claim.
            var timer = PSLTimerManager.ServerSpecialOfferTimersRef.GetRunningTimerWithID(_offer.ID);
            if (timer != null)
                timer.ExpireTimer();
        }

        private void ChestOfferBought()
        {
        }
    }
}
