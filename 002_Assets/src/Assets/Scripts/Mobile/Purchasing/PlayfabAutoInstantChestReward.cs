/*
 * Handles instant-chest purchases. Locally it grants only the bundle's Energy currency, plays the
 * coin sound, then calls ResyncData. ApplyRewardTime decides which completion hook applies that
 * local grant. OnPurchaseValidated always passes the product ID to BuyInstantChests and always
 * returns false.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using DorlaVia.Purchasing;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using UnityEngine;

namespace Assets.Scripts.Mobile.Purchasing {
    [CreateAssetMenu(fileName = "AutoInstantChestReward", menuName = "DorlaVia/Mobile/Purchasing/AutoInstantChestReward")]
    public class PlayfabAutoInstantChestReward : APurchaseReward {
        public RewardingMethod ApplyRewardTime = RewardingMethod.AtUnityPurchased;

        public override void OnPurchaseInitiated(string productID) {
            base.OnPurchaseInitiated(productID);
            Singleton<PlayfabManager>.Instance.PreventNextResyncOnUnpause();
        }

        public override bool OnPurchaseCompleteUnvalidated(UnityEngine.Purchasing.Product product) {
            if (ApplyRewardTime == RewardingMethod.AtUnityPurchased) {
                return ApplyReward(product);
            }

            return false;
        }
        public override bool OnPurchaseValidated(UnityEngine.Purchasing.Product product) {
            if (ApplyRewardTime == RewardingMethod.AtDorlaViaValidated) {
                ApplyReward(product);
            }
            // Runs in both timing modes, after any local grant, so the chest purchase call is made
            // at validation either way.
            Singleton<PlayfabManager>.Instance.BuyInstantChests(product.definition.id);

            return false;
        }

        /// <summary>
        /// Always returns true, even when the bundle lookup fails, because GrantBundleContentsLocal
        /// reports no result.
        /// </summary>
        public bool ApplyReward(UnityEngine.Purchasing.Product product) {
            GrantBundleContentsLocal(product.definition.id);
            SoundManager.PlaySFX(SoundModel.Instance.Coins);

            Singleton<PlayfabManager>.Instance.ResyncData();

            return true;
        }

        private void GrantBundleContentsLocal(string bundleID) {
            BundleInfo reward = Currency.Instance.GetBundleInfo(bundleID);
            if (reward == null) {
                Debug.Log("[PlayfabAutoInstantChestReward] Bundles aren't loaded! Can't apply reward.");
                return;
            }

            //hard coded only for get. energy
            CurrencyAmount addEnergy = reward.ContentCurrencies.Find(c => c.ID == CurrencyID.Energy);
            if (addEnergy != null) {
                Currency.Instance.AddCurrencyLocal(addEnergy);
            }
        }
    }
}
