/*
 * Base class for a special ability's actions. It links each action to its parent ability and
 * parses the ability's data string in the constructor. It also provides cast helpers that send an
 * effect from the owner to a target through the EffectManager and play the owner's use-ability
 * animation. Subclasses implement Apply and the listener hooks, and they can override the
 * description and rating defaults.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Graphic.Player;
using Assets.Scripts.Objects.LeveledCards;
using DorlaVia.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
	public abstract class AAction
	{
		public SpecialAbility parentAbility;
		protected int _abilityLevel;

		protected bool _isEnabled = true;

		protected AAction(SpecialAbility parentAbility, CardDefinition cardDef, int playerLevel)
		{
			this.parentAbility = parentAbility;			
			// Because this is a virtual call from the base constructor, an override runs before
			// the derived constructor body, so derived fields assigned there are not yet set.
			ParseData(parentAbility.InfoAbility.Data);
		}

		public void SetEnabled(bool enabled)
		{
			_isEnabled = enabled;
		}

		public abstract bool Apply();
		public abstract void RegisterListeners();
		public abstract void UnregisterListeners();

		public bool IsUnlocked() 
		{
			// An ability counts as unlocked when its level is 0 or higher.
			return _abilityLevel >= 0;
		}

		protected int GetAbilityLevel(int playerLevel)
		{
			// Returns the number of levels gained beyond the level at which the ability becomes
			// available, with a floor of 0: player level 5 with a threshold of 3 gives 2, and
			// player level 1 gives 0.
			return Mathf.Max(0, playerLevel - parentAbility.InfoAbility.AviableFromlevel);
		}

		protected static int GetAbilityLevel(SpecialAbilityInfo ability, int playerLevel)
		{
			return Mathf.Max(0, playerLevel - ability.AviableFromlevel);
		}

		protected virtual void ParseData(string data)
		{ }

		public virtual DescParamText GetDescParam(int level, bool isLevelUp)
		{
			return new DescParamText(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
		}

		public void UseCastSelf()
		{
			parentAbility.Player.Controller.PlayUseAbility();

			ApplyAfterCast();
		}

		public void UseCastFriendlyEffect(MatchCardController target, AbilityEffectType effectType = AbilityEffectType.StatDecrease, bool callEnd = true)
		{
			// When the target is the owner, no cast is sent; the self path runs only if callEnd is
			// set.
			if (parentAbility.Player.Controller == target)
			{
				if (callEnd)
					UseCastSelf();

				return;
			}

			// The struct carries the start and end positions, this action and a friendly flag
			// (true here, false in the enemy version).
			CastStruct castStruct = new CastStruct(parentAbility.Player.Controller.transform.position,
				target.transform.position, this, true, callEnd, effectType);
			Singleton<EffectManager>.Instance.Cast(castStruct);

			// The use animation plays only when callEnd is set, so a chain of casts can play it
			// once at the end.
			if (callEnd)
				parentAbility.Player.Controller.PlayUseAbility();
		}

		public void UseCastEnemyEffect(MatchCardController target, AbilityEffectType effectType = AbilityEffectType.StatDecrease, bool callEnd = true)
		{
			CastStruct castStruct = new CastStruct(parentAbility.Player.Controller.transform.position,
				target.transform.position, this, false, callEnd, effectType);
			Singleton<EffectManager>.Instance.Cast(castStruct);

			if (callEnd)
				parentAbility.Player.Controller.PlayUseAbility();
		}

		public virtual void ApplyAfterCast()
		{ }

		public virtual float GetQualityRatingHealth()
		{
			return 0f;
		}

		public virtual float GetQualityRatingAttack()
		{
			return 0f;
		}
	}
}
