/*
 * Shows a card's ability sprite on an optional Image, hiding the image when the presets return no
 * sprite for the card.
 */
using Assets.Scripts.Objects.LeveledCards;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class AbilityIconShow : MonoBehaviour
    {
        public Image Icon;

        public void Show(Card card)
        {
            Sprite spr;

            if (Icon)
            {
                // The sprite is looked up only when an Image is assigned.
                spr = Singleton<LeveledCardPresets>.Instance.GetAbilitySprite(card);

                if (spr != null)
                {
                    Icon.gameObject.SetActive(true);
                    Icon.sprite = spr;
                }
                else
                    Icon.gameObject.SetActive(false);
            }
        }
    }
}
