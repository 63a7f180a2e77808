/*
 * Active ability that removes harmful effects from one card of the owner's team. Apply looks for
 * cards with poison, negative added armor or negative added attack and picks one, at random when
 * there are several. It then plays a friendly cast effect and starts the cooldown. ApplyAfterCast
 * then cancels those effects on the stored card and clears it.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.SpecialAbility.Actions;
using PlayFab.Json;
using Assets.Scripts.Graphic;
using System;
using Assets.Scripts.Screens.LevelScreen;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionAntidote : ActionActiveAbility
    {
        private MatchCardController _targed;

        public ActionAntidote(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
        }

        public override bool Apply()
        {
            if (parentAbility != null)
            {
                var cards = parentAbility.PlayerTeam.GetAllAffected(null, SelectCursedCard);
                if (cards.Length > 0)
                {
                    if (cards.Length == 1)
                    {
                        _targed = cards[0];
                    }
                    else
                    {
                        // Integer Random.Range excludes the upper bound, so every index from 0 to
                        // Length-1 can be chosen.
                        int r = UnityEngine.Random.Range(0, cards.Length);
                        _targed = cards[r];
                    }
                    UseCastFriendlyEffect(_targed, AbilityEffectType.StatIncrease, true);
                    return base.Apply();
                }
            }
            return false;
        }

        private bool SelectCursedCard(MatchCardController card)
        {
            return ((card.MatchCard.Poison > 0) || (card.MatchCard.GetAddedArmorValue() < 0) || (card.MatchCard.GetAddedAttackValue() < 0));
        }

        /// <summary>
        /// Reads the stats when the effect lands, not when Apply chose the card, and cancels each
        /// negative stat by adding its opposite. Example: poison 4 adds -4 poison, and added attack
        /// -3 adds +3 damage.
        /// </summary>
        public override void ApplyAfterCast()
        {
            MatchStatsCard target = _targed.MatchCard;
            if(target.Poison > 0)
            {
                _targed.AddStats(StatsType.Poison, (-1) * target.Poison, true);
            }
            if (target.GetAddedAttackValue() < 0)
            {
                _targed.AddStats(StatsType.Damage, (-1) * target.GetAddedAttackValue(), true);
            }

            if (target.GetAddedArmorValue() < 0)
            {
                _targed.AddStats(StatsType.Armor, (-1) * target.GetAddedArmorValue(), true);
            }

            _targed = null;
        }
    }
}
