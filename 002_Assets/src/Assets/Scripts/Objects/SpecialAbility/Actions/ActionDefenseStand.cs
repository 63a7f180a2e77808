/*
 * Active ability that raises added armor to at least _ActualValue on every card of the owner's
 * team that has less. Apply stores those cards, plays friendly visuals and starts the cooldown;
 * the owner's visual is played only when it is the sole target. ApplyAfterCast adds each card's
 * shortfall.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.SpecialAbility.Actions;
using PlayFab.Json;
using Assets.Scripts.Graphic;
using Assets.Scripts.Screens.LevelScreen;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionDefenseStand : ActionActiveAbility
    {
        private MatchCardController[] cards;

        public ActionDefenseStand(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
        }

        public override bool Apply()
        {
            if (parentAbility != null)
            {

                cards = parentAbility.PlayerTeam.GetAllAffected(null, SelectWithArmor);

                if (cards.Length > 0)
                {
                    bool startEffect = true;
                    for (int i = 0; i < cards.Length; i++)
                    {
                        if (cards[i].MatchCard != parentAbility.Player || cards.Length == 1)
                        {
                            UseCastFriendlyEffect(cards[i], AbilityEffectType.StatIncrease, startEffect);
                            startEffect = false;
                        }
                    }

                    return base.Apply();
                }
            }

            return false;
        }

        /// <summary>
        /// A card whose added armor already meets the value is left out, so the ability does not
        /// fire when every card meets it.
        /// </summary>
        private bool SelectWithArmor(MatchCardController card)
        {
            return (card.MatchCard.GetAddedArmorValue() < _ActualValue);
        }

        public override void ApplyAfterCast()
        {
            for (int i = 0; i < cards.Length; i++)
            {
                // The shortfall is recomputed when the effect lands and never goes negative.
                // Example: a value of 4 with added armor 1 adds 3; a card whose added armor has
                // since reached 5 gets 0.
                cards[i].AddStats(StatsType.Armor, Mathf.Max(_ActualValue - cards[i].MatchCard.GetAddedArmorValue(), 0), true);
            }
        }
    }
}
