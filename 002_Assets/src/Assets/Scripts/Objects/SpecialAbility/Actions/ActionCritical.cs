/*
 * Active ability that damages a random enemy card by a percentage of that card's current health.
 * Apply picks the target, plays the enemy cast effect and starts the cooldown. ApplyAfterCast
 * treats _ActualValue as a percent.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.SpecialAbility.Actions;
using PlayFab.Json;
using Assets.Scripts.Graphic;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionCritical : ActionActiveAbility
    {
        private MatchCardController card;

        public ActionCritical(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
        }

        public override bool Apply()
        {
            if (parentAbility != null)
            {
                card = parentAbility.OpponentTeam.GetRandomMatchStatsCard();

                if (card)
                {
                    UseCastEnemyEffect(card, AbilityEffectType.StatDecrease, true);
                    return base.Apply();
                }
            }
            return false;
        }

        public override void ApplyAfterCast()
        {
            // Health is read when the effect lands, and the product is rounded down. Example:
            // health 37 at 30 percent gives 11.1, so 11 damage; health 3 at 30 percent gives 0.
            float precent = _ActualValue / 100f;
            float val = card.MatchCard.Health * precent;
            card.TakeDamage(Mathf.FloorToInt(val), null, true);
        }
    }
}
