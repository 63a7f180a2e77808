namespace Assets.Scripts.Graphic.Hints.ShopHints {
    using static Assets.Scripts.Data.GlobalData;
    using Assets.Scripts.Data.Offers;
    using global::DorlaVia.Utils;
    using UnityEngine;

    /// <summary>
    /// Shows the free shop card badge while fewer free common cards have been taken than
    /// FreeMaxCommonCard. For example, 2 of 3 keeps it visible and 3 of 3 hides it.
    /// </summary>
    public class ShopCardsHintController : MonoBehaviour {
        public GameObject Hint;

        /// <summary>
        /// Gets called when this game object gets enabled.
        /// </summary>
        private void OnEnable() {
            SetStatus();

            // Re-evaluated on every offer update while the object is enabled.
            Singleton<OfferManager>.Instance.SignalOnUpdateOffers.AddListener(SetStatus);
        }

        /// <summary>
        /// Gets called when this game object gets disabled.
        /// </summary>
        private void OnDisable() {
            Singleton<OfferManager>.Instance.SignalOnUpdateOffers.RemoveListener(SetStatus);
        }

        private void SetStatus() {
            if (this.Hint != null) {
                Hint.SetActive(ApplicationData.FreeCommonCardGot < ApplicationData.FreeMaxCommonCard);
            }
        }
    }
}
