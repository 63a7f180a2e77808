using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Data.GlobalData;
using UnityEngine;

namespace Assets.Scripts.Graphic.Hints {
    /// <summary>
    /// Animates in a badge for the currency in SelectedCurrency until the briefcase is unlocked or
    /// the app has been opened 20 times.
    /// </summary>
    public class OpenBriefcaseHintController : MonoBehaviour {

        public CurrencyID SelectedCurrency;

        /// <summary>
        /// Gets called when this game object gets enabled.
        /// </summary>
        private void OnEnable() {
            // Outside that window the object switches itself off, so no listener is added.
            if (ApplicationData.AppOpenCount < HintConstants.NumOfAppStartsActive
                && !HintsData.BriefcaseUnlocked) {

                // If the briefcase is already held, the hint shows at once. Otherwise it waits for
                // the first change of SelectedCurrency.
                if (this.IsBriefcaseAvailable()) {
                    this.ActivateHint();
                } else {
                    Currency.Instance.SignalOnCurrencyChange.AddListener(OnCurrencyChange);
                }
                HintsData.OnHintDissapearSignal.AddListener(DeactivateHint);
            } else {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Gets called when this game object gets disabled.
        /// </summary>
        private void OnDisable() {
            HintsData.OnHintDissapearSignal.RemoveListener(DeactivateHint);
            if (Currency.Instance != null) {
                Currency.Instance.SignalOnCurrencyChange.RemoveListener(OnCurrencyChange);
            }
        }

        /// <summary>
        /// Called when currency changes.
        /// </summary>
        /// <param name="currencyID">The currency ID that changed.</param>
        /// <param name="amount">The currently amount of the currency.</param>
        /// <param name="difference">The absolut difference in the amount.</param>
        /// <param name="position">The position in the game world of the change.</param>
        private void OnCurrencyChange(CurrencyID currencyID, long amount, long difference, UnityEngine.Vector3 position) {
            // Any change to SelectedCurrency counts here, and the new amount is not checked.
            if (currencyID == this.SelectedCurrency) {
                ActivateHint();
            }
        }

        /// <summary>
        /// Checks if the briefcase is available.
        /// </summary>
        /// <returns><c>true</c>, if briefcase is available, <c>false</c> otherwise.</returns>
        private bool IsBriefcaseAvailable() {
            var currency = Currency.Instance;
            return currency == null ? false : currency.GetCurrency(SelectedCurrency) > 0;
        }

        // Activate hint.
        private void ActivateHint() {
            GetComponent<Animator>().SetBool("Created", true);
        }

        // Deactivate hint.
        private void DeactivateHint() {
            GetComponent<Animator>().SetBool("Created", false);
            GetComponent<Animator>().SetTrigger("Destroy");
        }
    }
}
