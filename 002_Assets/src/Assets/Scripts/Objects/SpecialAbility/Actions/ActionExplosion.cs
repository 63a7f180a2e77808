/*
 * Active ability that deals _ActualValue damage to a random enemy card and to each card
 * GetSplashAffected returns for it. Apply picks the main target, plays one enemy cast effect on
 * it, stores the splash list and starts the cooldown. ApplyAfterCast damages the main target
 * first, then each splash card.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.SpecialAbility.Actions;
using PlayFab.Json;
using Assets.Scripts.Graphic;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionExplosion : ActionActiveAbility
    {
        private MatchCardController _mainTargetCard;
        private MatchCardController[] _targetCards;

        public ActionExplosion(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
        }

        public override bool Apply()
        {
            if (parentAbility == null)
            {
                return false;
            }
            _mainTargetCard = parentAbility.OpponentTeam.GetRandomMatchStatsCard();
            if (_mainTargetCard)
            {
                UseCastEnemyEffect(_mainTargetCard, AbilityEffectType.StatDecrease, true);
                // The splash list is taken at cast time and is not refreshed before the damage
                // lands.
                _targetCards = parentAbility.OpponentTeam.GetSplashAffected(_mainTargetCard);
                return base.Apply();
            }
            return false;
        }

        public override void ApplyAfterCast()
        {
            _mainTargetCard.TakeDamage(_ActualValue, null, true);
            for (int i = 0; i < _targetCards.Length; i++)
            {
                _targetCards[i].TakeDamage(_ActualValue, null, true);
            }
        }
    }
}
