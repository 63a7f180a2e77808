/*
 * Singleton that maps card rarity, taunt flag, race, ability and stat keys to the sprites, colours
 * and localization terms assigned in the inspector, and that looks up card definitions by ID.
 * Initialize builds the ID and race dictionaries from the serialized arrays, so every lookup that
 * reads them depends on it having run; SetNewCardsDefinitions reruns it on a replacement array.
 * Card bases are spawned from a pool with a fresh controller added, and are returned through a
 * coroutine that removes that controller first. Quality scores combine per-level stats from
 * CardUpgradeConstants with definition fields, and the team score averages the weakest and
 * strongest active-slot sums.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Managers;
using Assets.Scripts.Objects.Ability;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.SpecialAbility;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using DorlaVia.I2Utils;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Objects.LeveledCards
{
	/// <summary>
	/// Устанавливает указатели на префабы и прочую картинку для представления LeveledCard
	/// </summary>
	public class LeveledCardPresets : Singleton<LeveledCardPresets>
	{
		/// <summary>
		/// Source array for the ID lookup and for every owned or unlocked scan below;
		/// SetNewCardsDefinitions replaces it as a whole.
		/// </summary>
		[SerializeField]
		private CardDefinition[] _cardDefinitions;

		/// <summary>
		/// Must hold a prefab registered under the key CardBase, which SpawnCardBase looks up by
		/// that name.
		/// </summary>
		[Space(5)]
		public SpawnPool objectPool;

		// Рамки карточек
		[Space(5)]
		public Sprite BkgForCommonCard;
		public Sprite BkgForRareCard;
		public Sprite BkgForEpicCard;
		public Sprite BkgForLegendaryCard;
		public Sprite BkgForHeroCard;

		/// <summary>
		/// Taunt variants, chosen by GetBackgroundSprite when the definition reports IsTaunt.
		/// </summary>
		public Sprite BkgForCommonTauntCard;
		public Sprite BkgForRareTauntCard;
		public Sprite BkgForEpicTauntCard;
		public Sprite BkgForLegendaryTauntCard;
		public Sprite BkgForHeroTauntCard;

		// Цвета для разделительных фонов
		[Space(5)]
		public Color ColorForCommonCard;
		public Color ColorForRareCard;
		public Color ColorForEpicCard;
		public Color ColorForLegendaryCard;
		public Color ColorForHeroCard;

		[Space(5)]
		public Sprite Separator2;
		public Sprite Separator3;
		public Sprite Separator4;
		public Sprite Separator5;

		[Space(5)]
		public Sprite CoolDownBarForCommonCard;
		public Sprite CoolDownBarForRareCard;
		public Sprite CoolDownBarForEpicCard;
		public Sprite CoolDownBarForLegendaryCard;
		public Sprite CoolDownBarForHeroCard;

		// Термины для рарности
		[Space(5)]
		public I2TermSelector CommonTerm;
		public I2TermSelector RareTerm;
		public I2TermSelector EpicTerm;
		public I2TermSelector LegendaryTerm;
		public I2TermSelector HeroTerm;

		/// <summary>
		/// Each entry's Race becomes a key of _raceDictionary, so two entries with the same race
		/// make Initialize throw.
		/// </summary>
		[Space(5)]
		public RaceData[] RaceData;

		[Space(5)]
		public Avatars AvatarsDefinition;

		/// <summary>
		/// GetAllAvailableCardIDs hands out this list by reference. Initialize builds a new list
		/// each time it runs, so a list returned earlier is not updated when SetNewCardsDefinitions
		/// runs.
		/// </summary>
		[NonSerialized]
		private List<CardID> _availableCardIDs;

		private Dictionary<PlayerClassTag, RaceData> _raceDictionary;

		[NonSerialized]
		private readonly Dictionary<CardID, CardDefinition> _cardDictionary = new Dictionary<CardID, CardDefinition>();

		public CardDefinition[] CardDefinitions
		{
			get { return _cardDefinitions != null ? _cardDefinitions : null; }
		}

		/// <summary>
		/// Rarities start four levels apart: Common 0, Rare 4, Epic 8, Legendary 12, Hero 16. Any
		/// other value gives 0.
		/// </summary>
		internal static int BaseLevelRarity(PlayerRarityTag rarityTag)
		{
			var res = 0;
			switch (rarityTag)
			{
				case PlayerRarityTag.Common:
					res = 0;
					break;
				case PlayerRarityTag.Rare:
					res = 4;
					break;
				case PlayerRarityTag.Epic:
					res = 8;
					break;
				case PlayerRarityTag.Legendary:
					res = 12;
					break;
				case PlayerRarityTag.Hero:
					res = 16;
					break;
				default:
					break;
			}

			return res;
		}

		/// <summary>
		/// Adds a new ControllerType to the spawned instance every time, so a pooled instance must
		/// lose its previous controller on despawn or it would carry two.
		/// </summary>
		public ControllerType SpawnCardBase<ControllerType>(CardViewConfig config, Transform tr = null)
			where ControllerType : Component
		{
			var tm = objectPool.Spawn(objectPool.prefabs["CardBase"], tr);
			ControllerType ret = tm.gameObject.AddComponent<ControllerType>();
			return ret;
		}

		public void DespawnCardBase(Transform tr, Transform parent = null)
		{
			// Runs as a coroutine so the controller removal can take effect before the object goes
			// back to the pool.
			StartCoroutine(Despawncor(tr, parent));
		}
		public IEnumerator Despawncor(Transform tr, Transform parent = null)
		{
			BaseCardController tempctrl = tr.gameObject.GetComponent<BaseCardController>();
			// Unity's Destroy completes later in the frame. Waiting for the frame's end keeps the
			// old controller from still being attached when the pool hands this object to the next
			// SpawnCardBase.
			if(tempctrl)
			{
				Destroy(tempctrl);
				yield return new WaitForEndOfFrame();
			}
			
			if (parent)
				Instance.objectPool.Despawn(tr, parent);
			else
				Instance.objectPool.Despawn(tr);
		}

		/// <summary>
		/// Pins both anchors to the parent's centre, so the anchored position is measured from the
		/// middle of the parent.
		/// </summary>
		private void SetupDefaultPosition(Transform tr)
		{
			RectTransform rect = tr.gameObject.GetComponent<RectTransform>();
			rect.anchorMin = new Vector2(.5f, .5f);
			rect.anchorMax = new Vector2(.5f, .5f);
		}

		/// <summary>
		/// Works only after Initialize has filled the dictionary; an unknown ID gives null rather
		/// than throwing.
		/// </summary>
		public CardDefinition GetCardDefinition(CardID cardID)
		{
			CardDefinition def;
			if (_cardDictionary.TryGetValue(cardID, out def))
				return def;

			return null;
		}

		/// <summary>
		/// A definition that tests false gives null instead of a sprite.
		/// </summary>
		public Sprite GetBackgroundSprite(CardDefinition definition)
		{
			if (definition)
				return GetBackgroundSprite(definition.Rarity, definition.IsTaunt());
			return null;
		}

		public Sprite GetBackgroundSprite(PlayerRarityTag rarity, bool taunt)
		{
			// The taunt switch has no default, so a rarity outside the five falls through to the
			// plain switch below and throws there.
			if (taunt)
				switch (rarity)
				{
					case PlayerRarityTag.Common:
						return BkgForCommonTauntCard;
					case PlayerRarityTag.Rare:
						return BkgForRareTauntCard;
					case PlayerRarityTag.Epic:
						return BkgForEpicTauntCard;
					case PlayerRarityTag.Legendary:
						return BkgForLegendaryTauntCard;
					case PlayerRarityTag.Hero:
						return BkgForHeroTauntCard;
				}

			switch (rarity)
			{
				case Presets.PlayerRarityTag.Common:
					return BkgForCommonCard;

				case Presets.PlayerRarityTag.Rare:
					return BkgForRareCard;

				case Presets.PlayerRarityTag.Epic:
					return BkgForEpicCard;

				case Presets.PlayerRarityTag.Legendary:
					return BkgForLegendaryCard;

				case Presets.PlayerRarityTag.Hero:
					return BkgForHeroCard;

				default:
					throw new ArgumentOutOfRangeException("rarity");
			}
		}

		/// <summary>
		/// Takes the level from the cached card instead of from a parameter.
		/// </summary>
		internal float GetQualityScore(Presets.CardID card)
		{
			var cachedCard = Card.GetCachedCard(card);
			return GetQualityScore(cachedCard.Definition, cachedCard.Data.Level);
		}

		/// <summary>
		/// The ID must be in the definition lookup, because the scoring overload reads fields of
		/// the definition it receives.
		/// </summary>
		internal float GetQualityScore(CardID card, int level)
		{
			var def = GetCardDefinition(card);
			return GetQualityScore(def, level);
		}

		/// <summary>
		/// Unlike the background lookup, an unknown rarity returns null here rather than throwing.
		/// </summary>
		internal Sprite GetCooldownBar(PlayerRarityTag rarity)
		{
			Sprite spr = null;
			switch (rarity)
			{
				case Presets.PlayerRarityTag.Common:
					spr = CoolDownBarForCommonCard;
					break;
				case Presets.PlayerRarityTag.Rare:
					spr = CoolDownBarForRareCard;
					break;
				case Presets.PlayerRarityTag.Epic:
					spr = CoolDownBarForEpicCard;
					break;
				case Presets.PlayerRarityTag.Legendary:
					spr = CoolDownBarForLegendaryCard;
					break;
				case Presets.PlayerRarityTag.Hero:
					spr = CoolDownBarForHeroCard;
					break;
				default:
					break;
			}

			return spr;
		}

		/// <summary>
		/// Attack weight is Damage * attacks * 3, tripled again for Splash or multiplied by 4 for
		/// All, then added to Health + Armor. For example, Damage 10, 2 attacks and Splash give
		/// 10*2*3*3 = 180; with Health 100 and Armor 20 the score is 300.
		/// </summary>
		internal float GetQualityScore(CardDefinition card, int level)
		{
			var lvlStat = CardUpgradeConstants.GetFighterLevelStats(card.ID, level);

			float attackQuality = lvlStat.Damage*card.NumOfAttack*3;

			switch (card.AttackType)
			{
				case PlayerAttackType.Splash:
					attackQuality *= 3;
					break;

				case PlayerAttackType.All:
					attackQuality *= 4;
					break;

				default:
					break;
			}

			float healthQuality = lvlStat.Health + card.Armor;

			return healthQuality + attackQuality;
		}

		internal float GetQualityScoreAlt(CardID card)
		{
			var cachedCard = Card.GetCachedCard(card);
			return GetQualityScoreAlt(cachedCard.Definition, cachedCard.Data.Level);
		}

		internal float GetQualityScoreAlt(CardID card, int level)
		{
			var def = GetCardDefinition(card);
			return GetQualityScoreAlt(def, level);
		}

		/// <summary>
		/// Uses the same stat base as GetQualityScore but drops the *3 attack factor and multiplies
		/// the two terms. Damage 10, 2 attacks and Splash give 60, and Health 100 + Armor 20 gives
		/// 120, so the score is 120*60 = 7200.
		/// </summary>
		internal float GetQualityScoreAlt(CardDefinition card, int level)
		{
			var lvlStat = CardUpgradeConstants.GetFighterLevelStats(card.ID, level);

			float attackQuality = lvlStat.Damage * card.NumOfAttack;

			switch (card.AttackType)
			{
				case PlayerAttackType.Splash:
					attackQuality *= 3;
					break;

				case PlayerAttackType.All:
					attackQuality *= 4;
					break;

				default:
					break;
			}

			float healthQuality = lvlStat.Health + card.Armor;

			// Only ability slot 0 counts, and only from the level at which it becomes available.
			// Its action adds its own health and attack ratings before the product is taken.
			var ability = card.GetSpecialAbility(0);
			if (ability != null && level >= ability.AviableFromlevel)
			{
				var spabil = new SpecialAbility.SpecialAbility(card, level, ability);
				if (spabil != null)
				{
					healthQuality += spabil.Action.GetQualityRatingHealth();
					attackQuality += spabil.Action.GetQualityRatingAttack();	
				}
			}
			
			return healthQuality * attackQuality;
		}

		public float GetPlayerTeamQuality()
		{
			float minQuality;
			float maxQuality;
			return GetPlayerTeamQuality(out minQuality, out maxQuality);
		}

		/// <summary>
		/// Scores the current campaign team with GetQualityScoreAlt and skips Undefined slots. The
		/// ascending sort makes Take pick the weakest scores and Skip leave the strongest.
		/// </summary>
		public float GetPlayerTeamQuality(out float minQuality, out float maxQuality)
		{
			List<float> qualitys = new List<float>();
			var team = GlobalData.CampaignGlobalData.GetPlayerTeam();
			foreach (var cardID in team)
			{
				if (cardID != CardID.Undefined)
					qualitys.Add(GetQualityScoreAlt(cardID));
			}
			
			qualitys.Sort();

			// The active slot count comes from the player's level, which is derived from XP.
			int level = Assets.Scripts.Data.Multiplayer.PlayerProfile.GetLevelByXP(Singleton<PlayfabManager>.Instance.Player.XP);
			int levelactiveslots = CardUpgradeConstants.ActivePlayersSlots(level);

			// With scores [10, 20, 30, 40] and 2 slots, min is 10+20 = 30, max is 30+40 = 70 and
			// the result is 50. With more slots than scores, both sums cover the whole team; an
			// empty team gives 0.
			minQuality = qualitys.Take(levelactiveslots).Sum();
			maxQuality = qualitys.Skip(Mathf.Max(0, qualitys.Count() - levelactiveslots)).Sum();

			return 0.5f * (minQuality + maxQuality);
		}

		/// <summary>
		/// Null data falls back to ability index 0.
		/// </summary>
		public Sprite GetAbilitySprite(ICardDef definition, CardData data)
		{
			int selectedIndex = 0;
			if (data != null)
				selectedIndex = data.SelectedAbility;
			return GetAbilitySprite(definition, selectedIndex);
		}

		/// <summary>
		/// Casts without a range check; a value with no RaceData entry logs an error and returns
		/// null.
		/// </summary>
		public RaceData GetRaceData(int index)
		{
			return GetRaceData((PlayerClassTag) index);
		}

		public RaceData GetRaceData(PlayerClassTag race)
		{
			// Also logs an error and returns null when Initialize has not built the dictionary
			// yet.
			if (_raceDictionary != null && _raceDictionary.ContainsKey(race))
			{
				return _raceDictionary[race];
			}

			Debug.LogError("Not found data " + race.ToString(), null);
			return null;
		}

		/// <summary>
		/// The other overloads end here: the definition's special ability at the selected index
		/// gives an action, whose sprite is looked up in AvatarsDefinition. An index with no
		/// ability gives null.
		/// </summary>
		public Sprite GetAbilitySprite(ICardDef definition, int selectedIndex)
		{
			Sprite spr = null;
			var action = definition.GetSpecialAbility(selectedIndex);
			if (action != null)
			{
				spr = GetAbilitySprite(action.Action);
			}
			return spr;
		}

		public Sprite GetAbilitySprite(Card card)
		{
			return GetAbilitySprite(card.Definition, card.Data);
		}

		/// <summary>
		/// Uses ability index 0, since no card data is passed.
		/// </summary>
		public Sprite GetAbilitySprite(CardID card)
		{
			CardDefinition def = GetCardDefinition(card);
			return GetAbilitySprite(def, null);
		}

		/// <summary>
		/// Maps the ability type to a fixed term key; None gives null and any unlisted type throws.
		/// </summary>
		public string GetPlayerDefaultAbilityTerm(AbilityType abilityType)
		{
			switch (abilityType)
			{
				case AbilityType.None:
					return null;
				case AbilityType.Boot:
					return "Shoe";
				case AbilityType.Farts:
					return "Fart";
				case AbilityType.Boxer:
					return "Punch";
				case AbilityType.ScorpionMagnet:
					return "ToiletBell";
				default:
					throw new ArgumentOutOfRangeException("abilityType");
			}
		}

		public Color GetBackgroundColor(PlayerRarityTag rarity)
		{
			switch (rarity)
			{
				case PlayerRarityTag.Common:
					return ColorForCommonCard;

				case PlayerRarityTag.Rare:
					return ColorForRareCard;

				case PlayerRarityTag.Epic:
					return ColorForEpicCard;

				case PlayerRarityTag.Legendary:
					return ColorForLegendaryCard;

				case PlayerRarityTag.Hero:
					return ColorForHeroCard;

				default:
					throw new ArgumentOutOfRangeException("rarity");
			}
		}

		/// <summary>
		/// Unlike GetRaceData, this throws for a missing class, and it needs Initialize to have
		/// run.
		/// </summary>
		public Sprite GetPlayerClassSprite(PlayerClassTag playerClass)
		{
			if(_raceDictionary.ContainsKey(playerClass))
			{
				return _raceDictionary[playerClass].RaceBadge;
			}
			else
			{
				throw new ArgumentOutOfRangeException("playerClass");			
			}
		}

		public I2TermSelector GetPlayerRarityTerm(PlayerRarityTag playerRarity)
		{
			switch (playerRarity)
			{
				case PlayerRarityTag.Common:
					return CommonTerm;

				case PlayerRarityTag.Rare:
					return RareTerm;

				case PlayerRarityTag.Epic:
					return EpicTerm;

				case PlayerRarityTag.Legendary:
					return LegendaryTerm;

				case PlayerRarityTag.Hero:
					return HeroTerm;

				default:
					throw new ArgumentOutOfRangeException("playerRarity");
			}
		}

		public List<CardID> GetAllAvailableCardIDs()
		{
			return _availableCardIDs;
		}

		/// <summary>
		/// Инициализация, вызывается в наследуемом классе в Awake()
		/// </summary>
		protected override void Initialize()
		{
			// Every definition must be non-null and have a distinct ID, because card.ID is read
			// and Dictionary.Add throws on a repeat. RaceData follows the same rule per race.
			base.Initialize();

			_availableCardIDs = new List<CardID>(_cardDefinitions.Length);
			for (int i = 0; i < _cardDefinitions.Length; i++)
			{
				var card = _cardDefinitions[i];
				var cardID = card.ID;
				_cardDictionary.Add(cardID, card);
				_availableCardIDs.Add(cardID);
			}

			// The race dictionary is rebuilt from scratch on each call, unlike _cardDictionary,
			// which is only added to.
			_raceDictionary = new Dictionary<PlayerClassTag, RaceData>();
			for (int i = 0; i < RaceData.Length; i++)
			{
				_raceDictionary.Add(RaceData[i].Race, RaceData[i]);
			}
		}

		public int GetNumOfUnlockedCards()
		{
			// Counts through the card cache's Unlocked flag, while the owned-card methods below
			// read CardData.Owned directly. Without definitions the count is 0.
			if (_cardDefinitions != null)
			{
				int numofUnlocked = 0;
				for (int i = 0; i < _cardDefinitions.Length; i++)
				{
					var cardID = _cardDefinitions[i].ID;
					var card = Card.GetCachedCard(cardID);
					if (card.Unlocked)
						numofUnlocked++;
				}
				return numofUnlocked;
			}
			return 0;
		}

		/// <summary>
		/// IDs come from each owned card's CardFullID parsed by CardIDUtils.ToEnum, so an
		/// unparseable ID adds Undefined. Null definitions give null, and no owned cards give an
		/// empty list.
		/// </summary>
		public List<CardID> GetOwnedCards()
		{
			if (_cardDefinitions != null)
			{
				List<CardID> ret = new List<CardID>();
				for (int i = 0; i < _cardDefinitions.Length; i++)
				{
					var cardID = _cardDefinitions[i].ID;
					var data = Assets.Scripts.Data.Cards.CardData.GetCachedCardData(cardID);
					if (data.Owned)
						ret.Add(CardIDUtils.ToEnum(data.CardFullID));
				}
				return ret;
			}
			return null;
		}

		/// <summary>
		/// Returns the first owned card in definition order, or Undefined when none is owned or
		/// there are no definitions.
		/// </summary>
		public CardID GetFirstOwnedCard()
		{
			if (_cardDefinitions != null)
			{
				for (int i = 0; i < _cardDefinitions.Length; i++)
				{
					var cardID = _cardDefinitions[i].ID;
					var data = Assets.Scripts.Data.Cards.CardData.GetCachedCardData(cardID);
					if (data.Owned)
						return CardIDUtils.ToEnum(data.CardFullID);
				}
			}
			return CardID.Undefined;
		}

		public int GetNumOfOwnedCards()
		{
			if (_cardDefinitions != null)
			{
				int numofOwned = 0;
				for (int i = 0; i < _cardDefinitions.Length; i++)
				{
					// Null array entries are skipped here.
					if (_cardDefinitions[i] == null)
						continue;
					var cardID = _cardDefinitions[i].ID;
					var data = Assets.Scripts.Data.Cards.CardData.GetCachedCardData(cardID);
					if (data.Owned)
						numofOwned++;
				}
				return numofOwned;
			}
			return 0;
		}

		/// <summary>
		/// Starting at -1 lets a card of quality 0 be chosen. The strict comparison keeps the
		/// earliest card among equals, and Undefined means no owned card was found.
		/// </summary>
		public CardID GetBestQualityOwnedCardID()
		{
			CardID ret = CardID.Undefined;
			if (_cardDefinitions != null)
			{
				int maxQuality = -1;
				for (int i = 0; i < _cardDefinitions.Length; i++)
				{
					var cardID = _cardDefinitions[i].ID;
					var card = Card.GetCachedCard(cardID);
					if (card.Data.Owned && (card.GetQuality() > maxQuality))
					{
						ret = cardID;
						maxQuality = card.GetQuality();
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Clearing first is required because Initialize adds to the readonly dictionary. The
		/// available-ID list and the race dictionary are rebuilt as well.
		/// </summary>
		public void SetNewCardsDefinitions(CardDefinition[] cards)
		{
			_cardDefinitions = cards;
			_cardDictionary.Clear();
			Initialize();
		}

		/// <summary>
		/// Active ability sprites are searched first, so an action listed in both lists resolves to
		/// its active sprite. Passive sprites are searched only when PassiveInclude is true, and no
		/// match gives null.
		/// </summary>
		public Sprite GetAbilitySprite(SpecialAbilityAction action, bool PassiveInclude = true)
		{
			var index = AvatarsDefinition.AbilitiesSprites.FindIndex(x => x.AbilityID == action);
			if (index != -1)
			{
				return AvatarsDefinition.AbilitiesSprites[index].Image;
			}
			if (PassiveInclude)
			{
				index = AvatarsDefinition.PassiveAbilitiesSprites.FindIndex(x => x.AbilityID == action);
				if (index != -1)
				{
					return AvatarsDefinition.PassiveAbilitiesSprites[index].Image;
				}
			}
			return null;
		}

		/// <summary>
		/// Both stat lookups use the first StatsSprites entry whose StatID matches, and return null
		/// when none does.
		/// </summary>
		public Sprite GetStatSprite(StatsType stat)
		{
			var index = AvatarsDefinition.StatsSprites.FindIndex(x => x.StatID == stat);
			if (index != -1)
			{
				return AvatarsDefinition.StatsSprites[index].Image;
			}
			return null;
		}

		public I2TermSelector GetStatRaceBonusTerm(StatsType stat)
		{
			var index = AvatarsDefinition.StatsSprites.FindIndex(x => x.StatID == stat);
			if (index != -1)
			{
				return AvatarsDefinition.StatsSprites[index].RaceBonusTerm;
			}
			return null;
		}

		[ContextMenu("(Debug) Export card definitions to log")]
		public void ExportCardDefinitions()
		{
			// Converts each definition through CardDef and serializes it with JsonUtility, joining
			// the objects with commas inside a Cards array.
			var sb = new StringBuilder();
			sb.Append("{\"Cards\": [");
			var defs = CardDefinitions;
			for (int i = 0; i < defs.Length; i++)
			{
				var stats = CardDef.CardDefFromCardDefinition(defs[i]);
				var json = UnityEngine.JsonUtility.ToJson(stats);
				sb.Append(json);
				if (i < defs.Length - 1)
					sb.Append(",");
			}
			sb.Append("]}");
		}

		[ContextMenu("(Debug) Export invetory to log")]
		public void ExportItems()
		{
			string itemPrefix = "{\"ItemId\": \"";
			string itemSuffix =
				"\",\"ItemClass\": \"Card\", \"CatalogVersion\": \"Basic catalog\", \"DisplayName\": null, \"Description\": null,\"VirtualCurrencyPrices\": {},\"RealCurrencyPrices\": null,\"Tags\": [\"card\"],\"CustomData\": null,\"Consumable\": {\"UsageCount\": null, \"UsagePeriod\": null, \"UsagePeriodGroup\": null }, \"Container\": null, \"Bundle\": null, \"CanBecomeCharacter\": false, \"IsStackable\": true, \"IsTradable\": false, \"ItemImageUrl\": null, \"IsLimitedEdition\": false, \"InitialLimitedEditionCount\": 0, \"ActivatedMembership\": null },";


			// Appends one item entry per CardID value, Undefined included, and each entry ends
			// with the suffix's trailing comma.
			string fullstr = string.Empty;
			foreach (CardID cardenumid in Enum.GetValues(typeof (CardID)))
			{
				fullstr = fullstr + itemPrefix + CardIDUtils.ToStringID(cardenumid) + itemSuffix;
			}
		}
	}
}
