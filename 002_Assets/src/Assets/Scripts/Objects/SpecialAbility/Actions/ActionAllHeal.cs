/*
 * Active ability that heals every harmed card on the owner's team by _ActualValue. Apply stores
 * the harmed cards and starts the cooldown only if there is at least one, and ApplyAfterCast heals
 * the cards in that stored array.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.SpecialAbility.Actions;
using PlayFab.Json;
using Assets.Scripts.Graphic;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionAllHeal : ActionActiveAbility
    {
        private MatchCardController[] cards;

        public ActionAllHeal(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
        }

        public override bool Apply()
        {
            if (parentAbility != null)
            {
                cards = parentAbility.PlayerTeam.GetAllHarmedCard();
                if (cards.Length > 0)
                {
                    bool startEffect = true;
                    for (int i = 0; i < cards.Length; i++)
                    {
                        // The cast visual skips the owner's own card unless it is the only target,
                        // and startEffect is true only for the first visual played. The heal
                        // itself still reaches every card in the array.
                        if(cards[i].MatchCard != parentAbility.Player || cards.Length == 1)
                        {
                            UseCastFriendlyEffect(cards[i], AbilityEffectType.Heal, startEffect);
                            startEffect = false;
                        }
                    }

                    return base.Apply();
                }
            }
            return false;
        }

        public override void ApplyAfterCast()
        {
            if (cards != null)
            {
                for (int i = 0; i < cards.Length; i++)
                {
                    cards[i].TakeHeal(_ActualValue);
                }
            }
        }

        public override float GetQualityRatingHealth()
        {
            // Rates the heal against the current Cooldown, so the rating rises as the cooldown
            // ticks down. Example: a value of 10 with Cooldown 2 gives 3.2 * 10 / 3, about 10.67.
            return 3.2f * _ActualValue / (Cooldown + 1);
        }
    }
}
