/*
 * Fills a server special-offer panel for a card offer: the player display, the discount text, and
 * the diamond price before and after discount. On buy it checks the diamond balance. If the
 * balance is short, it opens the controller's single-offer window with the missing amount.
 * Otherwise it reports the purchase to the server manager, spends diamonds locally, and stamps and
 * saves the last-shown time. For card-type offers it then swaps this panel for a rewarded-card
 * view. The cards are granted only when the claim button is pressed, which also expires the
 * offer's running timer.
 */
using System;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using static Assets.Scripts.Playfab.ServerSpecialOfferManager;
using Assets.Scripts.Timers;
using Assets.Scripts.Windows;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Offers
{
    public class CardOfferDisplay : MonoBehaviour
    {
        public PlayerDisplay PlayerDisplay;
        public TextMeshProUGUI DiscountText;
        public CurrencyDisplay PriceBefore;
        public CurrencyDisplay PriceAfter;

        public Button BuyButton;
        public RewardedCardController RewardedCard;
        public Button CardClaimButton;
        private ServerSpecialOffer _offer;
        private int _offerIndex;
        private SpecialOfferWindowController _windowController;

        /// <summary>
        /// Pairs with the listener added in SetOffer. The panel disabling itself in CardOfferBought
        /// also runs this.
        /// </summary>
        private void OnDisable()
        {
            if (BuyButton)
                BuyButton.onClick.RemoveListener(OnBuyClicked);
        }

        /// <summary>
        /// windowController is optional. Without it, a short balance just returns without opening
        /// any follow-up window.
        /// </summary>
        public void SetOffer(ServerSpecialOffer offer, SpecialOfferWindowController windowController = null,
            int index = -1)
        {
            _offer = offer;
            _windowController = windowController;

            if (PlayerDisplay)
                PlayerDisplay.SetPlayer(offer.CardContent);

            if (DiscountText)
                DiscountText.text = "-" + offer.Discount + "%";

            if (PriceBefore)
                PriceBefore.SetCurrency(new CurrencyAmount(CurrencyID.Diamonds, offer.Price.From));

            if (PriceAfter)
                PriceAfter.SetCurrency(new CurrencyAmount(CurrencyID.Diamonds, offer.Price.To));

            if (BuyButton)
                BuyButton.onClick.AddListener(OnBuyClicked);
        }

        private void OnBuyClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            // Compares against the discounted price Price.To. For example, a balance of 40 against
            // a price of 100 opens the single-offer window with an amount of 60.
            if (Currency.Instance.GetCurrency(CurrencyID.Diamonds) < _offer.Price.To)
            {
                if (_windowController != null && _windowController.SingleOfferWindowDef != null)
                    WindowMgr.OpenWindow(_windowController.SingleOfferWindowDef, _windowController,
                        new CurrencyAmount(CurrencyID.Diamonds,
                            _offer.Price.To - Currency.Instance.GetCurrency(CurrencyID.Diamonds)));

                return;
            }

            // Attached before the purchase steps, so the claim button revealed by CardOfferBought
            // already has its handler.
            if (CardClaimButton)
                CardClaimButton.onClick.AddListener(OnCardClaimClick);

            Singleton<global::DorlaVia.Server.Playfab.PlayfabManager>.Instance.OnServerOfferBought.Dispatch(_offer.ID,
                _offer.Price.To);
            Singleton<global::DorlaVia.Server.Playfab.PlayfabManager>.Instance.BuySpecialOffer(_offer.ID);
            // Deducts the discounted price from the local balance after the server purchase
            // request is issued.
            Core.Dough.Currency.Instance.SpendCurrencyLocal(
                new CurrencyAmount(CurrencyID.Diamonds, _offer.Price.To));
            GlobalData.ApplicationData.ServerOfferLastShownTime = DateTime.Now;
            GlobalData.ApplicationDS.Save();
            // Other offer types get no reward view from this panel.
            if (_offer.Type == ServerSpecialOffer.ServerSpecialOfferType.Card ||
                _offer.Type == ServerSpecialOffer.ServerSpecialOfferType.TailoredCard)
                CardOfferBought();
        }

        private void OnCardClaimClick()
        {
            if (RewardedCard)
                RewardedCard.gameObject.SetActive(false);

            if (CardClaimButton)
            {
                CardClaimButton.onClick.RemoveListener(OnCardClaimClick);
                CardClaimButton.gameObject.SetActive(false);
            }

            // The numBought of the offer's CardContent is the number of copies added for its
            // cardID.
            CardUtils.AddCards(_offer.CardContent.cardID, _offer.CardContent.numBought, true);
            // Expiring this offer's running timer ends the offer once it is claimed. If no timer
            // is running for the ID, nothing is stopped.
            var timer = PSLTimerManager.ServerSpecialOfferTimersRef.GetRunningTimerWithID(_offer.ID);
            if (timer != null)
                timer.ExpireTimer();
        }

        private void CardOfferBought()
        {
            // Hides this panel first. Its OnDisable then detaches the buy listener, so the same
            // offer cannot be bought again from it.
            gameObject.SetActive(false);

            RewardedCard.LinkCard(_offer.CardContent.cardID);
            RewardedCard.SetNumOfRewardedCards(_offer.CardContent.numBought);
            RewardedCard.SetProgressBar();
            RewardedCard.gameObject.SetActive(true);
            CardClaimButton.gameObject.SetActive(true);
        }
    }
}
