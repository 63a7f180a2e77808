using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects.LeveledCards;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// Name and level of a card in its rarity colour. With the player's card data it also counts
    /// the copies owned against those the next upgrade needs.
    /// </summary>
    public class CardProgressLabel : MonoBehaviour
    {
        public TextMeshProUGUI NameText;
        public TextMeshProUGUI LevelText;
        public TextMeshProUGUI ProgressText;

        public void SetUp(CardDefinition definition, string cardName, int level)
        {
            NameText.text = cardName;
            NameText.color = Singleton<LeveledCardPresets>.Instance.GetBackgroundColor(definition.Rarity);
            LevelText.text = level.ToString();
            if (ProgressText)
            {
                ProgressText.gameObject.SetActive(false);
            }
        }

        public void SetUp(CardDefinition definition, string cardName, CardData data)
        {
            SetUp(definition, cardName, data.Level);
            if (ProgressText)
            {
                ProgressText.gameObject.SetActive(true);
                ProgressText.text = data.NumOfCardsOwned + "/" + CardUpgradeConstants.GetNeededCardsForLevelUpgrade(data.Level + 1);
            }
        }
    }
}
