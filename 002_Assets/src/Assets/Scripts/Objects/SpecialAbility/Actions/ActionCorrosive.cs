/*
 * Active ability that removes _ActualValue armor from one enemy card. Apply passes the owner's
 * slot index to the opposing team's GetCardNearOccupiedController and accepts only a card with
 * armor above zero. It then plays the enemy cast effect and starts the cooldown. ApplyAfterCast
 * subtracts the armor from that card and clears it.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.SpecialAbility.Actions;
using PlayFab.Json;
using Assets.Scripts.Graphic;
using Assets.Scripts.Screens.LevelScreen;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionCorrosive : ActionActiveAbility
    {
        private MatchCardController _target;


        public ActionCorrosive(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
        }

        public override bool Apply()
        {
            if (parentAbility != null)
            {

                int ind = parentAbility.Player.Controller.owner.SlotIndex;
                _target = parentAbility.OpponentTeam.GetCardNearOccupiedController(ind, parentAbility.Player, SelectWithSomeArmor);

                if (_target)
                {
                    UseCastEnemyEffect(_target, AbilityEffectType.StatDecrease, true);
                    return base.Apply();
                }
            }
            return false;
        }

        /// <summary>
        /// Cards with zero armor are never chosen, so the ability does not fire when no matching
        /// enemy has armor.
        /// </summary>
        private bool SelectWithSomeArmor(MatchCardController card)
        {
            return (card.MatchCard.Armor > 0);
        }

        public override void ApplyAfterCast()
        {
            _target.AddStats(StatsType.Armor, (-1) * _ActualValue, true);
            _target = null;
        }
    }
}
