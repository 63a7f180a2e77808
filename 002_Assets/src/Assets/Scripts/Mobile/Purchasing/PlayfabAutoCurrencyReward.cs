/*
 * Grants the single currency amount that a purchased store bundle contains, either when Unity
 * reports the purchase complete or after validation, as ApplyRewardTime selects.
 * OnPurchaseInitiated first calls PreventNextResyncOnUnpause. Each completion hook forwards to
 * ApplyReward only if its stage matches the setting. ApplyReward resolves the bundle to one
 * amount, adds it locally, dispatches the product ID through OnPurchaseMade, can open the
 * BoughtCurrency window, and calls ResyncCurrency last. The hooks return true only when a reward
 * was actually applied.
 */
using Assets.Scripts.Core.Dough;
using DorlaVia.Purchasing;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Mobile.Purchasing {
    [CreateAssetMenu(fileName = "AutoSingleCurrencyReward", menuName = "DorlaVia/Mobile/Purchasing/AutoSingleCurrencyReward")]
    public class PlayfabAutoCurrencyReward : APurchaseReward {
        /// <summary>
        /// Exactly one of the two completion hooks grants the reward; the other returns false
        /// without touching currency.
        /// </summary>
        public RewardingMethod ApplyRewardTime = RewardingMethod.AtUnityPurchased;
        public bool OpenRewardWindowAfterPurchase = true;

        public override void OnPurchaseInitiated(string productID) {
            base.OnPurchaseInitiated(productID);
            Singleton<PlayfabManager>.Instance.PreventNextResyncOnUnpause();
        }
        public override bool OnPurchaseCompleteUnvalidated(Product product) {
            if (ApplyRewardTime == RewardingMethod.AtUnityPurchased) {
                return ApplyReward(product);
            }

            return false;
        }
        public override bool OnPurchaseValidated(Product product) {
            if (ApplyRewardTime == RewardingMethod.AtDorlaViaValidated) {
                return ApplyReward(product);
            }

            return false;
        }

        /// <summary>
        /// If the bundle cannot be resolved to one amount, this returns false and does nothing
        /// else: no local add, no dispatch, no window and no resync.
        /// </summary>
        public bool ApplyReward(Product product) {
            CurrencyAmount rewardBought = GetBundleReward(product.definition.id);
            if (rewardBought == null) {
                return false;
            }
            Currency.Instance.AddCurrencyLocal(rewardBought);
            Singleton<PlayfabManager>.Instance.OnPurchaseMade.Dispatch(product.definition.id);

            if (OpenRewardWindowAfterPurchase) {

                Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.BoughtCurrency, new List<CurrencyAmount> { rewardBought });
            }
            // Called only after the local add and the optional window, so it runs only on the
            // successful path.
            Singleton<PlayfabManager>.Instance.ResyncCurrency();
            return true;
        }

        /// <summary>
        /// A reward comes only from a bundle with exactly one currency and no items, or from one
        /// with exactly one "Shield" item and no currencies. A bundle with one currency plus one
        /// item falls to the last branch, which logs both entries and returns null.
        /// </summary>
        private CurrencyAmount GetBundleReward(string bundleID) {
            CurrencyAmount rewardBought = null;

            BundleInfo getBundle = Currency.Instance.GetBundleInfo(bundleID);
            if (getBundle == null) {
                Debug.Log("[PlayfabAutoCurrencyReward] Bundles aren't loaded! Can't apply reward.");
                return null;
            }

            if (getBundle.ContentCurrencies.Count == 1 && getBundle.ContentItems.Count == 0) {
                rewardBought = getBundle.ContentCurrencies[0];
            } else if (getBundle.ContentItems.Count == 1 && getBundle.ContentCurrencies.Count == 0) {
                //Hardcode for items.
                if (getBundle.ContentItems.ContainsKey("Shield")) {
                    // The item's count becomes a Shields currency amount, so an item bundle can be
                    // credited like a currency.
                    rewardBought = CurrencyAmount.GetNew(CurrencyID.Shields, getBundle.ContentItems["Shield"]);
                } else {
                    // Any other single item gives no reward, and null is returned.
                    Debug.LogError("Bundle try set items for bought");
                }
            } else {
                string par = " Try add multiple curenties to shop: ";
                foreach (CurrencyAmount currency in getBundle.ContentCurrencies) {
                    par += currency.ID.ToString() + ", ";
                }
                foreach (var item in getBundle.ContentItems) {
                    par += item.Key + ", ";
                }

                Debug.LogError(par);

            }
            return rewardBought;
        }
    }
}
