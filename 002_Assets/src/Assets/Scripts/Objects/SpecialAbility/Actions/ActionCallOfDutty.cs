/*
 * Passive ability that, just before its owner dies, sets DefensePriority to 1 on a card that
 * GetRandomMatchStatsCard returns for the owner's team. Apply runs from the owner's before-die
 * signal, refreshes that card's view and plays a friendly cast effect. The change is made at once,
 * with no ApplyAfterCast step and no cooldown.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.SpecialAbility.Actions;
using PlayFab.Json;
using Assets.Scripts.Graphic;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public class ActionCallOfDutty : AAction
    {
        public ActionCallOfDutty(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
        {
        }

        public override void RegisterListeners()
        {
            parentAbility.Player.SignalBeforeDie.AddListener(CallApply);
        }

        public override void UnregisterListeners()
        {
            parentAbility.Player.SignalBeforeDie.RemoveListener(CallApply);
        }

        private void CallApply()
        {
            Apply();
        }

        public override bool Apply()
        {
            MatchCardController card = parentAbility.PlayerTeam.GetRandomMatchStatsCard(parentAbility.Player);

            // If the team yields no card, Apply returns false and changes nothing.
            if (card == null)
            {
                return false;
            }

            card.MatchCard.DefensePriority = 1;
            card.UpdateView(CardID.Undefined);

            UseCastFriendlyEffect(card, AbilityEffectType.StatDecrease, true);
            return true;
        }
    }
}
