/*
 * Damages an enemy and heals a friend by the same _ActualValue. Apply picks a random opponent card
 * and a random harmed player-team card, and plays both cast effects. ApplyAfterCast then deals the
 * damage, applies the heal and clears both targets.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
	public class ActionSacrfice : ActionActiveAbility
	{
		private MatchCardController _targetFriend;
		private MatchCardController _targetEnemy;

		public ActionSacrfice(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel) : base(parentAbility, cardDef, playerLevel)
		{
		}

		public override bool Apply()
		{
			if (parentAbility == null)
			{
				return false;
			}

			_targetEnemy = parentAbility.OpponentTeam.GetRandomMatchStatsCard();
			MatchCardController[] allFriends = parentAbility.PlayerTeam.GetAllHarmedCard();
			if (allFriends.Length > 0)
			{
				// A single harmed card is taken directly without a draw. Random.Range's integer
				// upper bound is exclusive, so r stays within 0..Length-1.
				if (allFriends.Length > 1)
				{
					int r = UnityEngine.Random.Range(0, allFriends.Length);
					_targetFriend = allFriends[r];
				}
				else _targetFriend = allFriends[0];
			}

			// If no harmed friend is found, _targetFriend stays null, because ApplyAfterCast
			// resets it after every cast.
			if (_targetEnemy == null || _targetFriend == null) return false;
			
			UseCastEnemyEffect(_targetEnemy, AbilityEffectType.StatDecrease);
			UseCastFriendlyEffect(_targetFriend, AbilityEffectType.Heal, false);
					
			return base.Apply();

		}

		public override void ApplyAfterCast()
		{
			
			_targetEnemy.TakeDamage(_ActualValue);
			_targetFriend.TakeHeal(_ActualValue);
			_targetFriend = null;
			_targetEnemy = null;
		}
	}
}
