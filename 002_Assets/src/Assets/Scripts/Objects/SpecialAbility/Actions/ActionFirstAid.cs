/*
 * Heals the ability owner's own card by the action's value, but only while that card is below its
 * maximum health. Apply keeps the controller in _self and starts the self cast; ApplyAfterCast
 * then heals it and clears the field, so it depends on Apply having succeeded first.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionFirstAid : ActionActiveAbility
    {
        private MatchCardController _self;

        public ActionFirstAid(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) 
            : base(parentAbility, cardDef, playerLevel) {

        }

        public override bool Apply() {
            if (parentAbility == null)
                return false;

            _self = parentAbility.Player.Controller;

            if(_self) {
                if(_self.MatchCard.Health < _self.MatchCard.MaxHealth) {
                    UseCastSelf();
                    return base.Apply();
                }
            }
            else
                UnityEngine.Debug.LogError("Not found self if heal");

            return false;
        }

        public override void ApplyAfterCast() {
            _self.TakeHeal(_ActualValue);
            _self = null;
        }

        public override float GetQualityRatingHealth()
        {
            // Heal per turn of cooldown; the +1 keeps a zero cooldown from dividing by zero, e.g.
            // 20 heal with cooldown 3 gives 5.
            return _ActualValue / ((float)Cooldown + 1);
        }
    }
}
