/*
 * Fills a player card tile from a CardOffer: it looks up the card definition by cardID, then sets
 * the title term, the bought count, the rarity colour and text, the linked card controller and the
 * first ability sprite. Every UI reference is optional and skipped when unassigned.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using DorlaVia.Utils;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Assets.Scripts.Data.Offers;
using static Assets.Scripts.Data.GlobalData;


namespace Assets.Scripts.Graphic
{
    public class PlayerDisplay : MonoBehaviour
    {
        public Localize Title;
        public TextMeshProUGUI RarityText;
        public TextMeshProUGUI NumOfCards;
        public Image CardsImage;

        public CardController CardController;
        public Image Ability1Image;
        public Image Ability2Image;

        /// <summary>
        /// An unknown cardID returns early and leaves whatever the tile showed before. The count
        /// text is tinted halfway between the rarity colour and white, so a pure red background
        /// (1,0,0) gives (1,0.5,0.5). Ability1Image gets the ability sprite at index 0.
        /// </summary>
        public void SetPlayer(CardOffer player)
        {
            var leveledCard = LeveledCardPresets.Instance.GetCardDefinition(player.cardID);

            if (leveledCard == null)
            {
                return;
            }

            var bgColor = LeveledCardPresets.Instance.GetBackgroundColor(leveledCard.Rarity);

            if (Title)
            {
                Title.Term = leveledCard.NameTerm.Term;
            }

            if (NumOfCards)
            {
                NumOfCards.color = Color.Lerp(bgColor, Color.white, 0.5f);
                NumOfCards.text = player.numBought.ToString();
            }

            if (CardsImage)
            {
                CardsImage.color = bgColor;
            }

            if(RarityText != null)
            {
                RarityText.text = LeveledCardPresets.Instance.GetPlayerRarityTerm(leveledCard.Rarity).GetTranslation();
            }

            if (CardController)
            {
                CardController.LinkCard(player.cardID);
            }
            if (Ability1Image)
            {
                Ability1Image.sprite = LeveledCardPresets.Instance.GetAbilitySprite(leveledCard, 0);
            }
        }
    }
}
