/*
 * Raises one friendly card's damage in two steps. Apply picks a random player-team card whose
 * added attack is still below _ActualValue and plays the friendly cast effect. ApplyAfterCast
 * later adds the attack and clears the stored card.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Screens.LevelScreen;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
	public class ActionNightmare : ActionActiveAbility
	{
		private MatchCardController card;


		public ActionNightmare(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
		{
		}

		public override bool Apply()
		{
			if (parentAbility != null)
			{
				card = parentAbility.PlayerTeam.GetRandomMatchStatsCard(null,new LevelTeamController.SelectCondition(SelectToAdd));
						
				if (card != null)
				{
					UseCastFriendlyEffect(card, AbilityEffectType.StatIncrease);
					return base.Apply();
				}
			}

			return false;
		}

		public override void ApplyAfterCast()
		{
			// Uses the card stored by Apply, so Apply must have succeeded first. A computed amount
			// of zero skips AddStats.
			var attack = card.MatchCard.GetAttackValueToAdd(_ActualValue );
			
			if(attack != 0) card.AddStats(StatsType.Damage, attack, true);
			
			card = null;
		}

		//Card is selected if add Attack is under Target Value 
		private bool SelectToAdd(MatchCardController card)
		{
			return card.MatchCard.GetAddedAttackValue() < _ActualValue;
		}
	}
}
