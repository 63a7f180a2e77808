/*
 * Shows a signed integer as a coloured label. Zero hides the object. Positive values get a plus
 * sign and ColorPlus, while negative values keep the minus sign from ToString and use ColorMinus.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.AlbumScreen
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class QualityAdditionController : MonoBehaviour
    {
        public Color ColorPlus;
        public Color ColorMinus;
        
        [Space(5)]
        private TextMeshProUGUI _qualityAdditionText;

        private void Awake()
        {
            _qualityAdditionText = GetComponent<TextMeshProUGUI>();
        }

        public void SetAddition(int addition)
        {
            if (addition == 0)
            {
                gameObject.SetActive(false);
                return;
            }
            
            gameObject.SetActive(true);
            // Awake does not run while a parent object is inactive, so the cached component may
            // still be unset here.
            if(_qualityAdditionText == null)
                _qualityAdditionText = GetComponent<TextMeshProUGUI>();

            if (addition > 0)
            {
                _qualityAdditionText.color = ColorPlus;
                // For example, 3 shows as "+3".
                _qualityAdditionText.text = "+" + addition;
            }
            else
            {
                _qualityAdditionText.color = ColorMinus;
                // For example, -2 already prints as "-2".
                _qualityAdditionText.text = addition.ToString();
            }
        }
    }
}
