/*
 * Stuns the opposing card chosen near the attacker's slot, by the action's value. Apply finds that
 * card from the owner's slot index and starts an enemy effect; ApplyAfterCast adds the value as a
 * stun stat, passing false as the third AddStats argument, and clears the target.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionStun : ActionActiveAbility
    {
        private MatchCardController _target;

        public ActionStun(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel)
            : base(parentAbility, cardDef, playerLevel)
        {

        }

        public override bool Apply()
        {
            if (parentAbility == null)
                return false;

            int attackerSlotIndex = parentAbility.Player.Controller.owner.SlotIndex;

            _target = parentAbility.OpponentTeam.GetCardNearOccupiedController(attackerSlotIndex, parentAbility.Player);

            // With no card near the slot, Apply returns false without casting.
            if (_target)
            {
                UseCastEnemyEffect(_target, AbilityEffectType.StatDecrease);
                return base.Apply();
            }
            else
                return false;
        }

        public override void ApplyAfterCast()
        {
            _target.AddStats(StatsType.Stun, _ActualValue, false);
            _target = null;
        }
    }
}
