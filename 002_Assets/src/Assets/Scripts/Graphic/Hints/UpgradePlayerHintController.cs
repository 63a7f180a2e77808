using static Assets.Scripts.Data.GlobalData;
using UnityEngine;

namespace Assets.Scripts.Graphic.Hints {
    /// <summary>
    /// Plays the card upgrade badge in during the first 20 app opens, until a card upgrade has been
    /// bought.
    /// </summary>
    public class UpgradePlayerHintController : MonoBehaviour {

        /// <summary>
        /// Gets called when this game object gets enabled.
        /// </summary>
        private void OnEnable() {
            if (ApplicationData.AppOpenCount < HintConstants.NumOfAppStartsActive
                && !HintsData.CardUpgradeBought) {
                // The badge leaves through its "Destroy" animation when the shared hint-disappear
                // signal fires.
                HintsData.OnHintDissapearSignal.AddListener(DeactivateHint);
                GetComponent<Animator>().SetBool("Created", true);
            } else {
                // Outside that window the object switches itself off and no listener is added.
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Gets called when this game object gets disabled.
        /// </summary>
        private void OnDisable() {
            HintsData.OnHintDissapearSignal.RemoveListener(DeactivateHint);
        }

        // Deactivate hint.
        private void DeactivateHint() {
            GetComponent<Animator>().SetBool("Created", false);
            GetComponent<Animator>().SetTrigger("Destroy");
        }
    }
}
