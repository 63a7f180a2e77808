/*
 * Initialize is the only entry point: it scales the icon, and for a defined card it looks up the
 * definition in the card presets to fill the avatar, rarity sprite and level.
 */
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Grahic.LeveledCards
{
    /// <summary>
    /// Small icon of a card (avatar, rarity frame and level) scaled to fit its grid. An undefined
    /// card leaves the icon empty.
    /// </summary>
    public class CardIconDisplay : MonoBehaviour
    {
        public GameObject Content;
        public PlayerAvatarController AvatarController;
        public Image RarityBackground;
        public TextMeshProUGUI LevelText;

        public void Initialize(CardID cardID, int level, int selectedAbility, float scale)
        {
            // Scaling happens before the undefined check, so an empty slot still takes the given
            // size; for example, scale 0.5 halves it on every axis.
            transform.localScale = Vector3.one * scale;
            Content.SetActive(cardID != CardID.Undefined);
            if (cardID == CardID.Undefined)
            {
                return;
            }

            // The definition supplies both the avatar and the rarity background below.
            CardDefinition definition = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(cardID);
            AvatarController.SetPlayer(definition.AvatarDefinition, selectedAbility);
            RarityBackground.sprite = Singleton<LeveledCardPresets>.Instance.GetBackgroundSprite(definition);
            LevelText.text = level.ToString();
        }
    }
}
