/*
 * Holds one card's editable stats and metadata as a Unity asset made from the asset menu, and
 * serves localized text and special abilities from them. Name and rarity text come from I2
 * localization terms; if the lookup gives null, the ID or rarity enum name is shown instead.
 * Abilities sit in a private array that only SetSpecialAbility fills, and the lookup methods read
 * it by index or by unlock level.
 */
using Assets.Scripts.Objects.LeveledCards.Presets;
using I2.Loc;
using DorlaVia.I2Utils;
using DorlaVia.Utils;
using UnityEngine;
using Assets.Scripts.Objects.SpecialAbility;

namespace Assets.Scripts.Objects.LeveledCards
{
	[CreateAssetMenu(menuName = "DorlaVia/Presets/Card Definition", fileName = nameof(CardDefinition))]
	public class CardDefinition : ScriptableObject, ICardDef<CardID>
	{
		[Space(10)]
		private SpecialAbilityInfo[] SpecialAbilityAction;

		//Meta 
		public CardID ID { get; set; }
		public I2TermSelector NameTerm;
		public PlayerAvatarDefinition AvatarDefinition;
		public PlayerOriginTag OriginTag;
		public PlayerClassTag ClassTag;
		public PlayerRarityTag Rarity { get; set; }
		public int AvailableFromArena = 1;
		public int AvailableFromLvl => 0;

		//UI
		public int Health = 100;
		public int Armor { get; set; }
		//Battle base
		public int Damage = 5;
		public int LifeDrain { get; set; }
		public int Spike { get; set; }
		public PlayerAttackType AttackType { get; set; }
		public int DefensePriority { get; set; }
		public int NumOfAttack { get; set; }
		public int Shield;
		public int Initiative;
		public int FullSwitchNum = 1;
		public int TauntBreak { get; set; }
		public bool IgnorePoison;
		public bool IgnoreTaunt { get; set; }
		public bool StealthHunter { get; set; }
		public CardID Evolution;
		public TeammateInfo Teammate;


		public string GetLocalizedName()
		{
			var term = LocalizationManager.GetTranslation(NameTerm.Term);
			return term ?? ID.ToString();
		}

		public string GetLocalizedRarirty()
		{
			var term = LocalizationManager.GetTranslation(Singleton<LeveledCardPresets>.Instance.GetPlayerRarityTerm(Rarity).Term);
			return term ?? Rarity.ToString();
		}

		/// <summary>
		/// Returns the index of the first ability whose unlock level equals level exactly, or -1
		/// when the array is null or nothing matches. A level between two unlock levels also gives
		/// -1.
		/// </summary>
		internal int IndexUnlockedAbilityAtLevel(int level)
		{
			if (SpecialAbilityAction == null) return -1;
			for (int i = 0; i < SpecialAbilityAction.Length; i++)
			{
				if (SpecialAbilityAction[i].AviableFromlevel == level)
					return i;
			}
			return -1;
		}
		/// <summary>
		/// Returns null for a null or empty array. An index at or past the end falls back to the
		/// first entry, so with three abilities index 5 gives element 0.
		/// </summary>
		public SpecialAbilityInfo GetSpecialAbility(int index)
		{
			if (SpecialAbilityAction == null || SpecialAbilityAction.Length == 0)
				return null;
			if (SpecialAbilityAction.Length > index)
				return SpecialAbilityAction[index];
			return SpecialAbilityAction[0];
		}
		public void SetSpecialAbility(SpecialAbilityInfo[] specialAbilityInfo)
		{
			SpecialAbilityAction = specialAbilityInfo;
		}

		/// <summary>
		/// Only a DefensePriority of exactly 1 counts as taunt.
		/// </summary>
		public bool IsTaunt()
		{
			return DefensePriority == 1;
		}
	}
}
