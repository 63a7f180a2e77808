/*
 * Raises the initiative of a random card on the owner's own team by the action's value. Apply
 * stores the pick and starts a friendly effect; ApplyAfterCast adds the value as initiative and
 * clears the target.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionSpeedUp : ActionActiveAbility
    {
        private MatchCardController _target;

        public ActionSpeedUp(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) 
            : base(parentAbility, cardDef, playerLevel) {

        }

        public override bool Apply() {
            if (parentAbility == null)
                return false;

            _target = parentAbility.PlayerTeam.GetRandomMatchStatsCard();

            // When no friendly card is found, an error is logged and Apply returns false.
            if(_target) {
                UseCastFriendlyEffect(_target, AbilityEffectType.StatDecrease);
                return base.Apply();
            }
            else
                UnityEngine.Debug.LogError("Not found self, defense");

            return false;
        }

        public override void ApplyAfterCast() {
            _target.AddStats(StatsType.Initiative, _ActualValue);
            _target = null;
        }
    }
}
