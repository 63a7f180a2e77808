using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    using TMPro;

    /// <summary>
    /// Shows a number, with an optional prefix put in front of it.
    /// </summary>
    public class ValueDisplay : MonoBehaviour
    {
        public TextMeshProUGUI AmountText;
        public string prefix;

        /// <summary>
        /// Updates only amount text (number) and not the image (used for updating misions with no icon change etc.)
        /// </summary>
        public void UpdateAmountText(int amount)
        {
            // A null or empty prefix gives the bare number.
            if (string.IsNullOrEmpty(prefix))
            {
                AmountText.text = amount.ToString();
            }
            else
            {
                AmountText.text = prefix + amount.ToString();
            }
        }
    }
}
