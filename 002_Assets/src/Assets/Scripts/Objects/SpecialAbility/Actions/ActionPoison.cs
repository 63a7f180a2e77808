using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    /// <summary>
    /// Poisons the opposing card that GetCardNearOccupiedController picks from the attacker's slot,
    /// by the level value.
    /// </summary>
    public class ActionPoison : ActionActiveAbility
    {
        private MatchCardController _target;

        public ActionPoison(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) 
            : base(parentAbility, cardDef, playerLevel) {

        }

        public override bool Apply() {
            if (parentAbility == null)
                return false;

            int attackerSlotIndex = parentAbility.Player.Controller.owner.SlotIndex;
            
            _target = parentAbility.OpponentTeam.GetCardNearOccupiedController(attackerSlotIndex, parentAbility.Player);

            // When no card is found it returns false and plays no cast.
            if(_target) {
                UseCastEnemyEffect(_target, AbilityEffectType.Poison);
                return base.Apply();
            }
            else
                return false;
        }

        public override void ApplyAfterCast() {
            // The level value goes to AddStats as poison.
            _target.AddStats(StatsType.Poison, _ActualValue);
            _target = null;
        }
    }
}
