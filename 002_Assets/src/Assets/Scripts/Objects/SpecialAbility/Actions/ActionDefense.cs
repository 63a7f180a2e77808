/*
 * Active ability that tops up its owner's added armor to _ActualValue. Apply uses the owner's
 * controller and goes ahead only when its armor is below the value, then starts the cooldown.
 * ApplyAfterCast adds the difference and clears the stored controller.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.SpecialAbility.Actions;
using PlayFab.Json;
using Assets.Scripts.Graphic;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionDefense : ActionActiveAbility
    {
        private MatchCardController _self;

        public ActionDefense(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
        }

        public override bool Apply()
        {
            if (parentAbility != null)
            {
                _self = parentAbility.Player.Controller;
                if (_self)
                {
                    // The check uses total Armor, while the top-up uses only the added part.
                    // Example: a value of 5 with added armor 2 adds 3.
                    if (_self.MatchCard.Armor < _ActualValue)
                    {
                        UseCastSelf();
                        return base.Apply();
                    }
                    return false;
                }

                Debug.LogError("Not found self, defense");
            }
            return false;
        }

        public override void ApplyAfterCast()
        {
            _self.AddStats(StatsType.Armor, (_ActualValue - _self.MatchCard.GetAddedArmorValue()), true);
            _self = null;
        }
    }
}
