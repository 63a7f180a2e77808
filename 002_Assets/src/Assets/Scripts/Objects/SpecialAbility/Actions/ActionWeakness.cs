/*
 * Lowers the attack of a random opposing card by the action's value, choosing only among cards
 * SelectToRemove accepts. ApplyAfterCast adds, as a damage stat, the amount GetAttackValueToAdd
 * returns for the negated value.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Screens.LevelScreen;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionWeakness : ActionActiveAbility
    {
        private MatchCardController _targetCard;

        public ActionWeakness(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) 
            : base(parentAbility, cardDef, playerLevel) {

        }

        public override bool Apply() {
            if (parentAbility == null)
                return false;

            _targetCard = parentAbility.OpponentTeam.GetRandomMatchStatsCard(null, SelectToRemove);

            if(_targetCard){
                UseCastEnemyEffect(_targetCard, AbilityEffectType.StatDecrease);
                return base.Apply();
            }

            return false;
        }

        public override void ApplyAfterCast() {
            int value = _targetCard.MatchCard.GetAttackValueToAdd(-1 * _ActualValue);
            _targetCard.AddStats(StatsType.Damage, value);
        }

        /// <summary>
        /// Accepts a card whose attack is above its minimum and whose added attack is still above
        /// minus the value, e.g. with value 3 a card at added -2 qualifies but one at -3 does not.
        /// </summary>
        bool SelectToRemove(MatchCardController card) {
            MatchStatsCard data = card.MatchCard;

            return data.GetMminimalAttackValue() < data.Attack && data.GetAddedAttackValue() > -1 * _ActualValue;
        }
    }
}
