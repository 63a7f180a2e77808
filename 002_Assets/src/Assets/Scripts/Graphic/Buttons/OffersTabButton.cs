/*
 * Sets up one tab of an offers view. It picks the icon for the offer type, and for chest offers it
 * fills in the chest's closed sprite and localized name term. Clicks go to a callback given at
 * setup, together with the tab itself, so the owner can tell tabs apart. RemoveCallback cuts that
 * link but leaves the Button listener in place, and SetBgActive toggles only the active
 * background.
 */
using System;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.Chests;
using I2.Loc;
using DorlaVia.I2Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    public class OffersTabButton : MonoBehaviour
    {
        public GameObject IconCoinsDiamonds;
        public GameObject IconCards;
        public GameObject IconChest;
        public Image ChestImage;
        public Localize ChestButtonText;
        public Button TabButton;
        public GameObject ActiveBg;
        public GameObject InactiveBg;

        public OfferType Type { get; set;}
        private int buttonIndex;
        private Action<OffersTabButton> callback;

        /// <summary>
        /// All three icons are hidden first, so only the one matching the type ends up visible, and
        /// any other type leaves them all hidden. chestID is used only for Chest offers.
        /// </summary>
        public void SetUpButton(OfferType type, int index, Action<OffersTabButton> clickCallback, ChestID chestID = ChestID.Undefined)
        {
            if (TabButton)
            {
                TabButton.onClick.AddListener(OnButtonClicked);
            }
            if (IconCoinsDiamonds)
            {
                IconCoinsDiamonds.SetActive(false);
            }
            if (IconCards)
            {
                IconCards.SetActive(false);
            }
            if (IconChest)
            {
                IconChest.SetActive(false);
            }
            buttonIndex = index;
            callback = clickCallback;
            switch (type)
            {
                case OfferType.Chest:
                    {
                        var chest = SoccerCurrency.SoccerInstance.GetChest(chestID);
                        if (ChestImage)
                        {
                            ChestImage.sprite = chest.ChestClosedIcon;
                        }
                        IconChest.SetActive(true);
                        ChestButtonText.Term = chest.NameTerm.Term;
                        break;
                    }
                case OfferType.Cards:
                    IconCards.SetActive(true);
                    break;
                case OfferType.CoinsDiamonds:
                    IconCoinsDiamonds.SetActive(true);
                    break;
            }
            Type = type;
        }

        public void SetBgActive(bool active)
        {
            if (ActiveBg)
            {
                ActiveBg.SetActive(active);
            }
        }

        public void RemoveCallback()
        {
            callback = null;
        }

        private void OnButtonClicked()
        {
            // After RemoveCallback, clicks reach this method but do nothing.
            if (callback != null)
            {
                callback(this);
            }
        }
    }
}
