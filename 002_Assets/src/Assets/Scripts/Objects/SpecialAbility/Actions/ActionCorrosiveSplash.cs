/*
 * Active ability that removes _ActualValue armor from every enemy card that has any armor. Apply
 * stores all opposing cards with armor above zero and starts the cooldown only when at least one
 * exists. ApplyAfterCast subtracts the armor from each stored card.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.SpecialAbility.Actions;
using PlayFab.Json;
using Assets.Scripts.Graphic;
using Assets.Scripts.Screens.LevelScreen;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionCorrosiveSplash : ActionActiveAbility
    {
        private MatchCardController[] cards;

        public ActionCorrosiveSplash(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
        }

        public override bool Apply()
        {
            if (parentAbility != null)
            {
                cards = parentAbility.OpponentTeam.GetAllAffected(null, SelectWithSomeArmor);

                if (cards.Length > 0)
                {
                    bool startEffect = true;
                    for (int i = 0; i < cards.Length; i++)
                    {
                        // Only the first visual played has startEffect set, and a card matching
                        // the owner gets a visual only when it is the sole target.
                        if (cards[i].MatchCard != parentAbility.Player || cards.Length == 1)
                        {
                            UseCastEnemyEffect(cards[i], AbilityEffectType.StatDecrease, startEffect);
                            startEffect = false;
                        }
                    }

                    return base.Apply();
                }
            }

            return false;
        }

        private bool SelectWithSomeArmor(MatchCardController card)
        {
            return (card.MatchCard.Armor > 0);
        }

        public override void ApplyAfterCast()
        {
            for (int i = 0; i < cards.Length; i++)
            {
                // Armor was checked when Apply ran. The reduction here hits each stored card
                // without checking its armor again.
                cards[i].AddStats(StatsType.Armor, (-1) * _ActualValue, true);
            }
        }
    }
}
