/*
 * Heals one card of the owner's team listed as harmed, picked at random when more than one is
 * listed. Apply picks the card and starts the friendly heal effect; ApplyAfterCast heals it by the
 * action's value and clears the pick.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionHeal : ActionActiveAbility
    {
        private MatchCardController _targetCard;

        public ActionHeal(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) 
            : base(parentAbility, cardDef, playerLevel) {

        }

        public override bool Apply() {
            if (parentAbility == null)
                return false;
            
                MatchCardController[] forHeal = parentAbility.PlayerTeam.GetAllHarmedCard();

                _targetCard = null;

                // An empty list returns false without casting, so nothing is healed when no card
                // is listed as harmed.
                if (forHeal.Length > 0) {

                    if (forHeal.Length == 1)
                        _targetCard = forHeal[0];
                    else {
                        // Range with int bounds excludes the upper bound, so with 3 cards rnd is
                        // 0, 1 or 2.
                        int rnd = UnityEngine.Random.Range(0, forHeal.Length);
                        _targetCard = forHeal[rnd];
                    }

                    UseCastFriendlyEffect(_targetCard, AbilityEffectType.Heal);
                    return base.Apply();
                }
                else
                    return false;
        }

        public override void ApplyAfterCast() {
            _targetCard.TakeHeal(_ActualValue);
            _targetCard = null;
        }

        public override float GetQualityRatingHealth()
        {
            return _ActualValue / ((float)Cooldown + 1);
        }
    }
}
