/*
 * Fills in an instant-chest purchase window from the bundle named by bundleID. On the first show
 * while the object is active, it looks up the bundle. It then writes the duration and energy
 * amount to their displays and toggles two object groups, depending on whether the bundle grants
 * energy or carries an IncomeMultiplier entry. A purchase validation result plays the
 * after-purchase animation on success and the coin sound in every case.
 */
using System;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Managers;
using Assets.Scripts.Utils;
using DorlaVia.Utils;
using DorlaVia.View.Window.Behaviour;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Mobile
{
    public class BuyInstantChest : AWindowBehaviour
    {
        public string bundleID;
        public GameObject[] ObjToShowIfContainsEnergy;
        public GameObject[] ObjToShowIfContainsDoubleIncome;
        public Core.Dough.View.CurrencyDisplay DurationDisplay;
        public Core.Dough.View.CurrencyDisplay EnergyAmountDisplay;
        public Action OnPurchaseCallback;
        public OneShotAnimInstantiator AnimAfterPurchase;

        private BundleInfo _bundleInfo;
        /// <summary>
        /// Makes the bundle setup run once; a show while the object is inactive in the hierarchy
        /// postpones setup to a later show.
        /// </summary>
        private bool _setupDone;
        public void OnValidationResult(Product product, bool succesful, string errorMessage)
        {
            if (succesful && AnimAfterPurchase != null)
            {
                AnimAfterPurchase.CreateOneShotAnim();
            }

            // Runs whether or not validation succeeded.
            SoundManager.PlaySFX(SoundModel.Instance.Coins);
        }

        public override void OnShowView(global::DorlaVia.View.Behaviour.BaseParentViewBehaviour viewBehaviour)
        {
            base.OnShowView(viewBehaviour);

            if (!_setupDone && this.gameObject.activeInHierarchy)
            {
                SetupFromBundle();
                // The flag is set even when SetupFromBundle returned early for a missing bundle,
                // so no later show retries the lookup.
                _setupDone = true;
            }
        }

        private void SetupFromBundle()
        {
            _bundleInfo = Core.Dough.Currency.Instance.GetBundleInfo(bundleID);

            if (_bundleInfo == null)
            {
                Debug.LogError("bundle not found: " + bundleID);
                return;
            }
            
            if (_bundleInfo.CustomData.ContainsKey("Duration"))
            {
                // float.Parse without a culture argument uses the current culture and throws on
                // text that does not parse.
                var duration = float.Parse(_bundleInfo.CustomData["Duration"]);
                if (DurationDisplay != null)
                {
                    // Duration is read as hours. Below 1/30 h it is shown in seconds (0.01 gives
                    // 36 s). Below 2 h it is shown in minutes (0.5 gives 30 m). Otherwise it is
                    // shown in whole hours (5 gives 5 h). Convert.ToInt32 rounds halves to even.
                    if (duration < 1f/30f)
                    {
                        DurationDisplay.Sufix = "s";
                        DurationDisplay.SetCurrency(Convert.ToInt32(3600 * duration));
                    }
                    else if (duration < 2)
                    {
                        DurationDisplay.Sufix = "m";
                        DurationDisplay.SetCurrency(Convert.ToInt32(60 * duration));
                    }
                    else
                    {
                        DurationDisplay.Sufix = "h";
                        DurationDisplay.SetCurrency(Convert.ToInt32(duration));
                    }
                }
            }
            else
            {
                Debug.LogError("Duration not found!");
            }

            // Find yields null when the bundle has no Energy entry, and that null both hides the
            // energy objects and skips the amount display.
            var energyAmount = _bundleInfo.ContentCurrencies.Find(c => c.ID == CurrencyID.Energy);
            
            if(this.ObjToShowIfContainsEnergy != null)
            {
                foreach (var obj in ObjToShowIfContainsEnergy)
                {
                    if (obj != null)
                    {
                        obj.SetActive(energyAmount != null);
                    }
                }
            }

            if (energyAmount != null)
            {
                // EnergyAmountDisplay must be assigned whenever the bundle contains energy.
                EnergyAmountDisplay.SetCurrency(energyAmount.Value);
            }

            if (ObjToShowIfContainsDoubleIncome != null)
            {
                // Only the key's presence matters here; its value is not read, and every entry in
                // the array must be non-null.
                var doubleIncomeEnabled = _bundleInfo.CustomData.ContainsKey("IncomeMultiplier");
                foreach (var obj in ObjToShowIfContainsDoubleIncome)
                {
                    {
                        obj.SetActive(doubleIncomeEnabled);
                    }
                }
            }
        } 
    }
}
