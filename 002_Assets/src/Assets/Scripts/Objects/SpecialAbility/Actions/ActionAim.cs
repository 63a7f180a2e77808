/*
 * Active ability that hits the opposing team's card returned by GetWeaknessCard. Apply finds that
 * card, plays the enemy cast effect and starts the cooldown. If there is no target, it returns
 * false and the cooldown does not start. ApplyAfterCast then deals _ActualValue damage to the
 * stored card and clears it, so it must follow a successful Apply.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.SpecialAbility.Actions;
using PlayFab.Json;
using Assets.Scripts.Graphic;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionAim : ActionActiveAbility
    {
        private MatchCardController card;

        public ActionAim(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
        }

        public override bool Apply()
        {
            if (parentAbility != null)
            {
                card = parentAbility.OpponentTeam.GetWeaknessCard(null);
                if (card != null)
                {
                    UseCastEnemyEffect(card, AbilityEffectType.StatDecrease, true);
                    return base.Apply();
                }
            }
            return false;
        }

        public override void ApplyAfterCast()
        {
            card.TakeDamage(_ActualValue, null, true);
            card = null;
        }
    }
}
