/*
 * Active ability that lowers poison by _ActualValue on every poisoned card of the owner's team.
 * Apply stores those cards, plays friendly visuals and starts the cooldown; the owner's visual is
 * played only when it is the sole target. ApplyAfterCast applies the reduction to the stored
 * cards.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.SpecialAbility.Actions;
using PlayFab.Json;
using Assets.Scripts.Graphic;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionCleanse : ActionActiveAbility
    {
        private MatchCardController[] _targets;

        public ActionCleanse(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
        }

        public override bool Apply()
        {
            if (parentAbility != null)
            {
                _targets = parentAbility.PlayerTeam.GetAllPoisonedCard();
                if (_targets.Length > 0)
                {
                    bool startEffect = true;
                    for (int i = 0; i < _targets.Length; i++)
                    {
                        if (_targets[i].MatchCard != parentAbility.Player || _targets.Length == 1)
                        {
                            UseCastFriendlyEffect(_targets[i], AbilityEffectType.StatIncrease, startEffect);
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
            if (_targets.Length > 0)
            {
                // base.Apply runs again here, so _used is set and Cooldown is reset to full once
                // more when the effect lands.
                base.Apply();
                for (int i = 0; i < _targets.Length; i++)
                {
                    _targets[i].AddStats(StatsType.Poison, (-1) * _ActualValue, true);
                }
            }
        }
    }
}
