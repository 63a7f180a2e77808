using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data.Cards;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Playfab;
using Assets.Scripts.Windows;

namespace Assets.Scripts.Graphic.Hints {
    /// <summary>
    /// Shows a badge while the player holds at least one briefcase of any tier. It listens to
    /// currency changes only while enabled.
    /// </summary>
    public class GetFreeGiftHintController : UnityEngine.MonoBehaviour {

        public bool Available { get; private set; }

        // Target object to enable / disable
        public UnityEngine.GameObject TargetObject;

        /// <summary>
        /// Gets called when this game object gets enabled.
        /// </summary>
        private void OnEnable() {
            if (Currency.Instance != null) {
                Currency.Instance.SignalOnCurrencyChange.AddListener(OnCurrencyChange);
            }
            // Passing false forces SetState even when Available already matches, so the target is
            // brought in line every time this component is enabled.
            CheckState(false);
        }

        /// <summary>
        /// Gets called when this game object gets disabled.
        /// </summary>
        private void OnDisable() {
            if (Currency.Instance != null) {
                Currency.Instance.SignalOnCurrencyChange.RemoveListener(OnCurrencyChange);
            }
        }

        /// <summary>
        /// Checks the current state.
        /// </summary>
        /// <param name="actOnlyOnChange">If set to <c>true</c> this will only act on state change.</param>
        public void CheckState(bool actOnlyOnChange = true) {
            var currency = Currency.Instance;

            if (currency != null) {
                // True when any of the three briefcase tiers is above zero. If Currency.Instance
                // is null, nothing changes.
                bool newState = currency.GetCurrency(CurrencyID.BrfCsBasic) > 0
                    || currency.GetCurrency(CurrencyID.BrfCsRare) > 0
                    || currency.GetCurrency(CurrencyID.BrfCsLegendary) > 0;

                if (!actOnlyOnChange || newState != this.Available) {
                    SetState(newState);
                }
            }
        }

        /// <summary>
        /// Sets the state.
        /// </summary>
        /// <param name="newState">If set to <c>true</c> visible.</param>
        private void SetState(bool newState) {
            Available = newState;

            if (TargetObject != null) {
                if (Available) {
                    // The badge is only shown during the first 20 app opens. After that a true
                    // state is still recorded, but the object is left as it is.
                    if (ApplicationData.AppOpenCount <= 20) {
                        TargetObject.SetActive(Available);
                        TargetObject.GetComponent<UnityEngine.Animator>().SetBool("Created", true);
                    }
                } else {
                    // A visible badge leaves through its "Destroy" animation instead of being
                    // switched off at once. An inactive one is simply deactivated.
                    if (TargetObject.activeInHierarchy) {
                        TargetObject.GetComponent<UnityEngine.Animator>().SetTrigger("Destroy");
                    } else {
                        TargetObject.SetActive(Available);
                    }
                }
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
            // Other currencies cannot change the briefcase state, so they are ignored.
            if (currencyID == CurrencyID.BrfCsBasic || currencyID == CurrencyID.BrfCsRare || currencyID == CurrencyID.BrfCsLegendary) {
                CheckState(true);
            }
        }
    }
}
