/*
 * Damages a random opposing card by the action's value. Apply picks the target and starts the
 * enemy effect; ApplyAfterCast deals the damage, with true as the third TakeDamage argument, and
 * clears the target.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionShoot : ActionActiveAbility
    {
        private MatchCardController _target;

        public ActionShoot(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) 
            : base(parentAbility, cardDef, playerLevel) {

        }

        public override bool Apply() {
            if (parentAbility == null)
                return false;

            _target = parentAbility.OpponentTeam.GetRandomMatchStatsCard();

            // With no opposing card found, nothing is cast and Apply returns false.
            if(_target) {
                UseCastEnemyEffect(_target, AbilityEffectType.StatDecrease);
                return base.Apply();
            }

            return false;
        }

        public override void ApplyAfterCast() {
            _target.TakeDamage(_ActualValue, null, true);
            _target = null;
        }
    }
}
