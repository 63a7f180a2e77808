/*
 * Extends the currency controller so that a coin display also shows a multiplier badge such as
 * "2x". While enabled, the controller listens for coin multiplier purchases, so the badge
 * refreshes as soon as one is bought.
 */
using UnityEngine;
using TMPro;
using DorlaVia.View.Window;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Mobile;

namespace Assets.Scripts.Core.Dough.View
{
    public class UICurrencyController : CurrencyController
    {
        public TextMeshProUGUI MultiplierText;

        protected override void OnEnable()
        {
            base.OnEnable();
            CoinMultiplierPurchaser.CoinMultiplierBought.AddListener(UpdateValue);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // This removal pairs with the AddListener in OnEnable, so a disabled controller gets
            // no refresh calls.
            CoinMultiplierPurchaser.CoinMultiplierBought.RemoveListener(UpdateValue);
        }

        protected override void UpdateValue()
        {
            base.UpdateValue(); 

            // A multiplier of 3 on Coins shows "3x". A multiplier of 1, or any other currency,
            // hides the badge.
            if (CurrencyID == CurrencyID.Coins && ApplicationData.CoinsMultiplier > 1)
            {
                if (MultiplierText != null)
                {
                    MultiplierText.text = ApplicationData.CoinsMultiplier + "x";
                    MultiplierText.gameObject.SetActive(true);
                }
            }
            else
            {
                if(MultiplierText != null)
                    MultiplierText.gameObject.SetActive(false);
            }
        }
    }
}
