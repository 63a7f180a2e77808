/*
 * Poisons the opposing card picked near the attacker's slot, together with the cards its splash
 * reaches. Apply finds the main target and the splash set, plays one enemy effect on the main
 * target only, and keeps both in fields. ApplyAfterCast adds the same poison amount to each of
 * them and then clears the fields.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionGassCloud : ActionActiveAbility
    {
        private MatchCardController _mainTarget;
        private MatchCardController[] _targets;

        public ActionGassCloud(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) 
            : base(parentAbility, cardDef, playerLevel) {

        }

        public override bool Apply() {
            if (parentAbility == null)
                return false;

            int attackerSlotIndex = parentAbility.Player.Controller.owner.SlotIndex;
            
            _mainTarget = parentAbility.OpponentTeam.GetCardNearOccupiedController(attackerSlotIndex, parentAbility.Player);

            if (_mainTarget) {
                _targets = parentAbility.OpponentTeam.GetSplashAffected(_mainTarget);
                UseCastEnemyEffect(_mainTarget, AbilityEffectType.StatDecrease);
                return base.Apply();
            }
            else
                return false;
        }

        public override void ApplyAfterCast() {
            _mainTarget.AddStats(StatsType.Poison, _ActualValue);

            // The splash array may be null, in which case only the main target is poisoned.
            if (_targets != null)
                for (int j = 0; j < _targets.Length; j++)
                    _targets[j].AddStats(StatsType.Poison, _ActualValue);

            _mainTarget = null;
            _targets = null;
        }
    }
}
