/*
 * Raises the owner card's attack through a damage stat, cast only while the attack already added
 * stays below the action's value. Apply stores the found card; ApplyAfterCast adds the amount
 * GetAttackValueToAdd returns for that value and clears the target.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionGrow : ActionActiveAbility
    {
        private MatchCardController _target;

        public ActionGrow(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) 
            : base(parentAbility, cardDef, playerLevel) {

        }

        public override bool Apply() {
            if (parentAbility == null)
                return false;

            _target = parentAbility.PlayerTeam.GetMatchCardControllerByMatchStatsCard(parentAbility.Player);
            
                if (_target) {
                    // Once the added attack reaches the value no cast happens, e.g. added 5
                    // against value 5 returns false.
                    if(_target.MatchCard.GetAddedAttackValue() < _ActualValue) {
                        UseCastFriendlyEffect(_target, AbilityEffectType.StatIncrease);
                        return base.Apply();
                    }
                }
                else
                    UnityEngine.Debug.LogError("Not found self, grow");

            return false;
        }

        public override void ApplyAfterCast() {
            _target.AddStats(StatsType.Damage, _target.MatchCard.GetAttackValueToAdd(_ActualValue));
            _target = null;
        }
    }
}
