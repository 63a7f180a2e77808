/*
 * Shows one card slot of the shop's player-card offers, chosen by Index into
 * OfferManager.Instance.cardOffers. While the view is shown it listens to the buy button and to
 * the manager's offer-update signal, and it detaches both when hidden. Each update re-reads the
 * slot's card and bought count, then picks one of three states: free, priced, or sold out once the
 * rarity's card limit is reached. Clicking buy passes the slot index to the shop's player-card
 * offer window.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Windows;
using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using DorlaVia.View.Window.Behaviour;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Offers
{
    public class CardBuyOffer : AWindowBehaviour
    {
        /// <summary>
        /// Only matters for Index 0, which is checked against the FreeCommonCard counters, and
        /// Index 1, which is checked against the FreeRareCard counters. Other slots are never shown
        /// as free.
        /// </summary>
        public bool AvailableForFree;
        public Button BuyButton;
        public GameObject FreeSign;
        public int Index;

        public SimpleCardControler CardController;
        public Core.Dough.View.CurrencyDisplay PriceDisplay;
        public Image Shadow;
        public GameObject Label;
        private int _numBought;

        /// <summary>
        /// The initial value is replaced on the first UpdateDisplay with the card held by this
        /// slot.
        /// </summary>
        private CardID _linkedCard = CardID.MechGolem_3;

        public override void OnShowView(global::DorlaVia.View.Behaviour.BaseParentViewBehaviour viewBehaviour)
        {
            base.OnShowView(viewBehaviour);
            if (BuyButton)
                BuyButton.onClick.AddListener(OpenBuyWindow);
            if (OfferManager.Instance)
                OfferManager.Instance.SignalOnUpdateOffers.AddListener(UpdateDisplay);
            // Refreshes at once, so the slot is correct even if no update signal fires while it is
            // shown.
            UpdateDisplay();
        }

        public override void OnHideView(global::DorlaVia.View.Behaviour.BaseParentViewBehaviour viewBehaviour)
        {
            base.OnHideView(viewBehaviour);
            if (BuyButton)
                BuyButton.onClick.RemoveListener(OpenBuyWindow);
            if (OfferManager.Instance)
                OfferManager.Instance.SignalOnUpdateOffers.RemoveListener(UpdateDisplay);
        }

        private void OpenBuyWindow()
        {
            OfferManager.Instance.Shop.OpenPlayerCardOffer(Index);
        }

        private void UpdateDisplay()
        {
            // Index must be a valid position in cardOffers, or the lookup throws.
            _linkedCard = OfferManager.Instance.cardOffers[Index].cardID;
            _numBought = OfferManager.Instance.cardOffers[Index].numBought;
            CardController.LinkCard(_linkedCard);
            var card = Card.GetCachedCard(_linkedCard);
            var price = OfferPlayerWindowController.GetPrice(card.Definition.Rarity);
            var limit = OfferPlayerWindowController.GetLimits(card.Definition.Rarity);
            var maxCard = limit.MaxCards;
            // The slot stays buyable while fewer cards have been bought than the rarity limit. For
            // example, with MaxCards 3 and 3 bought, it shows the sold-out state.
            if (maxCard > _numBought)
            {
                if (((Index == 0 && AvailableForFree && !GlobalData.ApplicationData.VideoAdsOff &&
                      GlobalData.ApplicationData.FreeCommonCardGot <
                      GlobalData.ApplicationData.FreeMaxCommonCard) ||
                     (Index == 1 && AvailableForFree && !GlobalData.ApplicationData.VideoAdsOff &&
                      GlobalData.ApplicationData.FreeRareCardGot <
                      GlobalData.ApplicationData.FreeMaxRareCard)))
                {
                    //FreePlayer Avaipable
                    if (FreeSign)
                        FreeSign.SetActive(true);
                    PriceDisplay.gameObject.SetActive(false);
                }
                else
                {
                    if (FreeSign)
                        FreeSign.SetActive(false);
                    BuyButton.gameObject.SetActive(true);
                    PriceDisplay.gameObject.SetActive(true);
                    // Price grows with each purchase. A base value of 100 with 2 already bought
                    // displays 100 * 3 = 300.
                    PriceDisplay.SetCurrency(price.ID, price.Value * (_numBought + 1));
                }

                Shadow.gameObject.SetActive(false);
                Label.SetActive(false);
            }
            else
            {
                // Sold out: the buy button is hidden and the shadow and label overlay are shown.
                BuyButton.gameObject.SetActive(false);
                Shadow.gameObject.SetActive(true);
                Label.SetActive(true);
            }
        }
    }
}
