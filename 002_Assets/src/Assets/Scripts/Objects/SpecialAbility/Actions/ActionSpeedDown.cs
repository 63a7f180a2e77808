/*
 * Lowers the initiative of a random opposing card by the action's value. Apply stores the pick and
 * starts the enemy effect; ApplyAfterCast adds the negated value, e.g. value 2 becomes -2
 * initiative, and clears the target.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionSpeedDown : ActionActiveAbility
    {
        private MatchCardController _target;

        public ActionSpeedDown(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) 
            : base(parentAbility, cardDef, playerLevel) {

        }

        public override bool Apply() {
            if (parentAbility == null)
                return false;

            _target = parentAbility.OpponentTeam.GetRandomMatchStatsCard();
	        
            // With no opposing card, Apply returns false and casts nothing.
            if (_target) {
                UseCastEnemyEffect(_target, AbilityEffectType.StatDecrease);
                return base.Apply();
            }
	       
            return false;
        }

        public override void ApplyAfterCast() {
            _target.AddStats(StatsType.Initiative, -1 * _ActualValue);
            _target = null;
        }
    }
}
