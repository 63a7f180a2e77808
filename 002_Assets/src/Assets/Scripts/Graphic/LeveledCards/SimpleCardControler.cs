/*
 * LinkCard is the only entry point: it looks up the cached Card for the id, keeps it in _card,
 * then fills each view part that is set from the card's definition and from its saved level and
 * selected ability. Nothing here animates.
 */
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// Shows a card on a SimpleCardView: name, avatar, rarity background, level and its health,
    /// attack and initiative at that level. Parts the view lacks are skipped.
    /// </summary>
    public class SimpleCardControler : MonoBehaviour
    {
        public SimpleCardView View;

        /// <summary>
        /// The card of the last LinkCard call. Subclasses read it later, for example
        /// RewardedCardController when it fills its progress bar.
        /// </summary>
        protected Card _card;

        public void LinkCard(CardID cardID)
        {
            _card = Card.GetCachedCard(cardID);
            // _card is assigned before this check, so with no view the card is still linked but
            // nothing is drawn. With no cached card, _card becomes null and the view keeps
            // whatever it showed before.
            if (View == null || _card == null)
            {
                return;
            }

            CardDefinition definition = _card.Definition;
            int level = _card.Data.Level;

            if (View.AvatarController)
            {
                View.AvatarController.SetPlayer(definition.AvatarDefinition, _card.Data.SelectedAbility);
            }

            if (View.CardBackground)
            {
                View.CardBackground.sprite = Singleton<LeveledCardPresets>.Instance.GetBackgroundSprite(definition);
            }

            if (View.CardName)
            {
                View.CardName.text = definition.GetLocalizedName();
            }

            if (View.Level)
            {
                View.Level.text = level.ToString();
            }

            // Health and attack come from the level table for the saved level, while initiative
            // comes straight from the definition and does not change with level.
            CardUpgradeConstants.FighterLevelStats stats = CardUpgradeConstants.GetFighterLevelStats(cardID, level);
            if (View.HP)
            {
                // False writes the number at once, with no count from the previous value.
                View.HP.Set(stats.Health, false);
            }

            if (View.Attack)
            {
                View.Attack.Set(stats.Damage, false);
            }

            if (View.Initiative)
            {
                View.Initiative.Set(definition.Initiative, false);
            }
        }
    }
}
