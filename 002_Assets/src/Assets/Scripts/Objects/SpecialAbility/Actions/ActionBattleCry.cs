/*
 * Active ability that raises attack on one card of the owner's team. Apply picks a random card
 * whose added attack is still below _ActualValue and starts the cooldown. ApplyAfterCast adds
 * whatever GetAttackValueToAdd returns for _ActualValue, skips a zero amount, and clears the
 * target.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.SpecialAbility.Actions;
using PlayFab.Json;
using Assets.Scripts.Graphic;
using Assets.Scripts.Screens.LevelScreen;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionBattleCry : ActionActiveAbility
    {
        private MatchCardController card;

        public ActionBattleCry(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
        }

        public override bool Apply()
        {
            if (parentAbility != null)
            {
                card = parentAbility.PlayerTeam.GetRandomMatchStatsCard(null, SelectToAdd);
                if (card != null)
                {
                    UseCastFriendlyEffect(card, AbilityEffectType.StatIncrease, true);
                    return base.Apply();
                }
            }
            return false;
        }

        public override void ApplyAfterCast()
        {
            int value = card.MatchCard.GetAttackValueToAdd(_ActualValue);
            if (value != 0)
                card.AddStats(StatsType.Damage, value, true);
            card = null;
        }

        /// <summary>
        /// A card whose added attack is already at or above the ability's value is never chosen.
        /// </summary>
        private bool SelectToAdd(MatchCardController card)
        {
            return card.MatchCard.GetAddedAttackValue() < _ActualValue;
        }
    }
}
