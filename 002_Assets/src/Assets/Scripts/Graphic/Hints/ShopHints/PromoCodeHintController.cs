using static Assets.Scripts.Data.GlobalData;
using DorlaVia.View.Window;
using UnityEngine;

namespace Assets.Scripts.Graphic.Hints.ShopHints {
    /// <summary>
    /// Shows the promo code badge until a code has been inserted.
    /// </summary>
    public class PromoCodeHintController : MonoBehaviour {
        public GameObject Hint;

        /// <summary>
        /// Gets called when this game object gets enabled.
        /// </summary>
        private void OnEnable() {
            if (Hint != null) {
                Hint.SetActive(!ApplicationData.PromoCodeInserted);
            }
        }

        /// <summary>
        /// Called when close window.
        /// </summary>
        /// <param name="data">The window return data.</param>
        public void OnCloseWindow(WindowReturnData data) {
            if (data != null && Hint != null) {
                // Only a bool result changes the badge: true hides it and false shows it. Other
                // results and null data leave it unchanged.
                switch (data.Result) {
                    case bool boolData:
                        Hint.SetActive(!boolData);
                        break;
                }
            }
        }
    }
}
