using Assets.Scripts.Data;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Graphic.Offers;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Purchasing;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using static Assets.Scripts.Playfab.ServerSpecialOfferManager;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// The special offer window. It is opened with the local offer pack that OfferManager picked
    /// (a RewardPack), or from the offer button with an OfferWrapper that also carries the
    /// server's offers. A local offer shown while no offer countdown runs starts the countdown
    /// for its hours; the pack is bought through the store with the pack's ID as product ID, and
    /// its reward is applied by the store's purchase reward. Once bought, the window closes and
    /// sends SpecialOfferEventID up with the screen the pack returns to. The server's card and
    /// chest offers are shown by their own displays, which open SingleOfferWindowDef when the
    /// player lacks diamonds.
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

        [Space(5)]
        public Button CloseButton;

        private RewardPack _offer;

        public override void PrepareToOpenWindow(object context)
        {
            List<ServerSpecialOffer> serverOffers = null;
            OfferWrapper wrapper = context as OfferWrapper;
            if (wrapper != null)
            {
                _offer = wrapper.ActualOffer;
                serverOffers = wrapper.ServerOffers;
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
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (CloseButton != null)
            {
                CloseButton.onClick.RemoveListener(OnCloseClicked);
            }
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
