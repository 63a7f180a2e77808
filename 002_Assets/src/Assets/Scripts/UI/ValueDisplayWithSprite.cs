using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    using TMPro;

    public class ValueDisplayWithSprite : ValueDisplay
    {
        public Image Image;

        /// <summary>
        /// Updates only image (used for updating misions with no amount change etc.)
        /// </summary>
        public void UpdateSprite(Sprite sprite)
        {
            // A null sprite or missing image leaves the current sprite unchanged.
            if (Image && sprite)
            {
                Image.sprite = sprite;
            }
        }

        /// <summary>
        /// Updates both amount text (number) and the image
        /// </summary>
        public void UpdateSpriteAndText(int amount, Sprite sprite)
        {
            UpdateAmountText(amount);
            UpdateSprite(sprite);
        }
    }
}
