/*
 * Active ability that damages a random enemy card and heals a random harmed card of the owner's
 * team, both by _ActualValue. Apply needs both targets; if either is missing, it returns false and
 * the cooldown does not start. Apply plays the enemy visual as the starting effect and the heal
 * visual after it. ApplyAfterCast applies both the damage and the heal and clears both targets.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.SpecialAbility.Actions;
using PlayFab.Json;
using Assets.Scripts.Graphic;
using System;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionCurse : ActionActiveAbility
    {
        private MatchCardController _targetFriend;
        private MatchCardController _targetEnemy;

        public ActionCurse(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
        }

        public override bool Apply()
        {
            if (parentAbility == null)
            {
                return false;
            }

            _targetEnemy = parentAbility.OpponentTeam.GetRandomMatchStatsCard();
            MatchCardController[] allHarmedCard = parentAbility.PlayerTeam.GetAllHarmedCard();

            if (allHarmedCard.Length > 0)
            {
                // With several harmed cards, one is picked at random; integer Random.Range
                // excludes the upper bound.
                if (allHarmedCard.Length > 1)
                {
                    int r = UnityEngine.Random.Range(0, allHarmedCard.Length);
                    _targetFriend = allHarmedCard[r];
                }
                else
                {
                    _targetFriend = allHarmedCard[0];
                }
            }

            if (_targetEnemy == null || _targetFriend == null)
            {
                return false;
            }

            // The friendly visual passes false, so only the enemy visual counts as the starting
            // effect.
            UseCastEnemyEffect(_targetEnemy, AbilityEffectType.StatDecrease, true);
            UseCastFriendlyEffect(_targetFriend, AbilityEffectType.Heal, false);
            return base.Apply();
        }
        public override void ApplyAfterCast()
        {
            _targetEnemy.TakeDamage(_ActualValue, null, false);
            _targetFriend.TakeHeal(_ActualValue);
            _targetFriend = null;
            _targetEnemy = null;
        }
    }
}
