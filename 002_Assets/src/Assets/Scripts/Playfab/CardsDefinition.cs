/*
 * Turns compact serialized card records into runtime card definitions, and copies card upgrade
 * tuning into the shared CardUpgradeConstants. CardsDefinition.SetDef builds an avatar lookup
 * first, then has each CardDef produce a CardDefinition, converting its SpecAbInfo and
 * TeammateRawInfo entries along the way. Only cards with a matching avatar are handed to
 * LeveledCardPresets. CardsStats.SetConstant works separately: it overwrites the static upgrade
 * values and rebuilds their per-rarity tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.SpecialAbility;
using Assets.Scripts.Playfab.Data;
using DorlaVia.Utils;
using UnityEngine;
using DorlaVia.I2Utils;


namespace Assets.Scripts.Playfab
{
  [Serializable]
  public class SpecAbInfo
  {
    public string A;
    public int Type;
    public string D;
    public int AfL = 1;

    /// <summary>
    /// Parses A without regard to case, so "heal" and "Heal" match the same member. Text that names
    /// no member, and a null or empty A, fall back to None instead of throwing. A numeric string
    /// such as "3" still parses, to that raw value.
    /// </summary>
    public SpecialAbilityInfo ToData()
    {
      SpecialAbilityInfo info = new SpecialAbilityInfo();
      SpecialAbilityAction action;
      try
      {
        action = (SpecialAbilityAction)Enum.Parse(typeof(SpecialAbilityAction), A, true);
      }
      catch (ArgumentException)
      {
        action = SpecialAbilityAction.None;
      }
      info.Action = action;
      info.AviableFromlevel = AfL;
      info.Data = D;
      return info;
    }
  }

  [Serializable]
  public class TeammateRawInfo
  {
    public string ID;
    public string S;
    public int V;
    static Dictionary<string, int> pl;

    /// <summary>
    /// A null or empty ID keeps the Troll_0 default; any other text goes to CardIDUtils.ToEnum. The
    /// stat code S is resolved through StatToStatsType.
    /// </summary>
    public TeammateInfo ToTeammateInfo()
    {
      CardID id = CardID.Troll_0;
      if (ID != null && ID != string.Empty)
        id = CardIDUtils.ToEnum(ID);

      return new TeammateInfo(id, V, StatToStatsType());
    }

    /// <summary>
    /// The match is case-sensitive, so "SH" gives StealthHunter while "Sh" gives Shield. A null or
    /// unlisted code falls to default and gives None.
    /// </summary>
    public StatsType StatToStatsType()
    {
      switch (S)
      {
        case "Dmg":
          return StatsType.Damage;
        case "HP":
          return StatsType.Health;
        case "DP":
          return StatsType.DefensePriority;
        case "In":
          return StatsType.Initiative;
        case "LD":
          return StatsType.LifeDrain;
        case "Sh":
          return StatsType.Shield;
        case "AT":
          return StatsType.AttackType;
        case "Ar":
          return StatsType.Armor;
        case "NoA":
          return StatsType.AttacksNum;
        case "Sp":
          return StatsType.Spike;
        case "TB":
          return StatsType.TauntBreak;
        case "IT":
          return StatsType.IgnoreTaunt;
        case "SH":
          return StatsType.StealthHunter;
        default:
          return StatsType.None;
      }
    }
  }

  [Serializable]
  public class CardDef
  {
    public string ID;
    public int CT;
    public int RT;
    public int AfA;
    public int Dmg;
    public int HP;
    public List<SpecAbInfo> Actns;
    public int In;
    public int Ar;
    public int Sh;
    public int LD;
    public int Sp;
    public int AT;
    public int DP;
    public int NoA = 1;
    public int TB;
    public bool IT;
    public bool SH;
    public bool IP;
    public string Ev = string.Empty;
    public int FSN = 2;
    public TeammateRawInfo Bo;

    /// <summary>
    /// An existing preset for this id is reused and changed in place, so calling this again
    /// overwrites that preset's fields. A new ScriptableObject is created only when the lookup
    /// finds nothing. Actns must not be null, because the loop reads its Count; an empty list sets
    /// an empty ability array.
    /// </summary>
    public CardDefinition CreateDefinition()
    {
      // An ID with no CardID member gives Undefined, and the preset lookup then uses Undefined.
      CardID id = StringToID(ID);
      CardDefinition CardDef = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(id);
      if (CardDef == null)
      {
        CardDef = ScriptableObject.CreateInstance<CardDefinition>();
      }

      List<SpecialAbilityInfo> ab = new List<SpecialAbilityInfo>();
      for (int i = 0; i < Actns.Count; i++)
      {
        ab.Add(Actns[i].ToData());
      }
      CardDef.SetSpecialAbility(ab.ToArray());

      CardDef.ID = id;
      CardDef.NameTerm = new I2ColoredTermSelector();

      // The localization term is built from the raw ID text, so "Troll_0" gives
      // "SDPlayers/Troll_0".
      CardDef.NameTerm.Term = "SDPlayers/" + ID;

      CardDef.AvailableFromArena = AfA;
      // CT, RT and AT are cast to their enums without a range check; an integer with no member is
      // kept as that number.
      CardDef.ClassTag = (PlayerClassTag)CT;
      CardDef.Rarity = (PlayerRarityTag)RT;
      CardDef.Damage = Dmg;
      CardDef.Health = HP;
      CardDef.Armor = Ar;
      CardDef.Shield = Sh;
      CardDef.LifeDrain = LD;
      CardDef.Spike = Sp;
      CardDef.AttackType = (PlayerAttackType)AT;
      CardDef.DefensePriority = DP;
      CardDef.NumOfAttack = NoA;
      CardDef.TauntBreak = TB;
      CardDef.IgnoreTaunt = IT;
      CardDef.IgnorePoison = IP;
      CardDef.StealthHunter = SH;
      CardDef.Initiative = In;
      // A missing Bo clears any teammate the reused preset already had.
      CardDef.Teammate = Bo == null ? null : Bo.ToTeammateInfo();
      CardDef.FullSwitchNum = FSN;
      CardID id_ev = CardID.Undefined;
      // An empty Ev means the card has no evolution and stays Undefined. A null Ev passes this
      // test, but StringToID still turns it into Undefined.
      if (Ev != string.Empty)
        id_ev = StringToID(Ev);
      CardDef.Evolution = id_ev;

      return CardDef;
    }

    /// <summary>
    /// Copies only the scalar stats back into CardDef form. Fields not listed keep their initial
    /// values: Actns and Bo stay null, Ev stays empty, FSN stays 2 and IP stays false.
    /// </summary>
    public static CardDef CardDefFromCardDefinition(CardDefinition def)
    {
      return new CardDef()
      {
        ID = def.ID.ToString(),
        CT = (int)def.ClassTag,
        RT = (int)def.Rarity,
        AfA = def.AvailableFromArena,
        Dmg = def.Damage,
        HP = def.Health,
        Ar = def.Armor,
        Sh = def.Shield,
        LD = def.LifeDrain,
        Sp = def.Spike,
        AT = (int)def.AttackType,
        DP = def.DefensePriority,
        NoA = def.NumOfAttack,
        TB = def.TauntBreak,
        IT = def.IgnoreTaunt,
        SH = def.StealthHunter,
        In = def.Initiative
      };
    }

    /// <summary>
    /// Unlike SpecAbInfo.ToData, this parse is case-sensitive. Null, empty or unknown text gives
    /// Undefined, because ArgumentNullException is caught as an ArgumentException.
    /// </summary>
    public static CardID StringToID(string stringID)
    {
      try
      {
        CardID id = (CardID)System.Enum.Parse(typeof(CardID), stringID);
        return id;
      }
      catch (ArgumentException)
      {
        return CardID.Undefined;
      }
    }
  }

  [Serializable]
  public class CardRarityStats
  {
    public int RT;
    public int ML;
    public int BQ;
    public int BCP;
    public int BaseEvolveLevel;
    public int EvolveCost;
    public int EvolveCardsCost;
    public int[] AI;
    public int[] DI;
    public int[] GI;
    public int[] MI;
    public int[] CCI;//LevelCoinCost
    public int[] XPAdd;
  }

  [Serializable]
  public class CardStatsGeneral
  {
    public int BaseEvolveLevel;
    public float LevelIncrement;
    public int AviableEvolveOnLevel;
    public int[] LCP;
    public int[] CardSlotLevelUnlock;
    public int[] ActiveCardLevelUnlock;
    public int[] CardsGetByEvolveOnLevel;
  }

  [Serializable]
  public class CardsStats
  {
    public CardRarityStats Common;
    public CardRarityStats Rare;
    public CardRarityStats Epic;
    public CardRarityStats Legendary;
    public CardRarityStats Hero;
    public CardStatsGeneral CardStatsGen;

    /// <summary>
    /// Common, Rare, Epic, Legendary and CardStatsGen are required, and Hero is optional. If any
    /// required part is null, the error is logged and every constant keeps its previous value.
    /// </summary>
    public void SetConstant()
    {
      if (Common == null || Rare == null || Epic == null || Legendary == null || CardStatsGen == null)
      {
        Debug.LogError("Set Cards upgrade constatnts from null");
        return;
      }

      CardUpgradeConstants.LevelsCardPrice = CardStatsGen.LCP;
      CardUpgradeConstants.CardSlotLevelUnlock = CardStatsGen.CardSlotLevelUnlock;
      CardUpgradeConstants.ActiveCardLevelUnlock = CardStatsGen.ActiveCardLevelUnlock;

      CardUpgradeConstants.CommonMaxLevel = Common.ML;
      CardUpgradeConstants.RareMaxLevel = Rare.ML;
      CardUpgradeConstants.EpicMaxLevel = Epic.ML;
      CardUpgradeConstants.LegendaryMaxLevel = Legendary.ML;

      CardUpgradeConstants.BaseCoinPriceCommon = Common.BCP;
      CardUpgradeConstants.BaseCoinPriceRare = Rare.BCP;
      CardUpgradeConstants.BaseCoinPriceEpic = Epic.BCP;
      CardUpgradeConstants.BaseCoinPriceLegendary = Legendary.BCP;

      CardUpgradeConstants.CommonEvolvePrice = Common.EvolveCost;
      CardUpgradeConstants.RareEvolvePrice = Rare.EvolveCost;
      CardUpgradeConstants.EpicEvolvePrice = Epic.EvolveCost;
      CardUpgradeConstants.LegendaryEvolvePrice = Legendary.EvolveCost;

      CardUpgradeConstants.CommonBaseEvolveLevel = Common.BaseEvolveLevel;
      CardUpgradeConstants.RareBaseEvolveLevel = Rare.BaseEvolveLevel;
      CardUpgradeConstants.EpicBaseEvolveLevel = Epic.BaseEvolveLevel;
      CardUpgradeConstants.LegendaryBaseEvolveLevel = Legendary.BaseEvolveLevel;

      CardUpgradeConstants.CommonEvolvePriceCards = Common.EvolveCardsCost;
      CardUpgradeConstants.RareEvolvePriceCards = Rare.EvolveCardsCost;
      CardUpgradeConstants.EpicEvolvePriceCards = Epic.EvolveCardsCost;
      CardUpgradeConstants.LegendaryEvolvePriceCards = Legendary.EvolveCardsCost;

      // The increment is stored as a multiplier, so a LevelIncrement of 0.1 becomes 1.1.
      CardUpgradeConstants.LevelMultiplicator = CardStatsGen.LevelIncrement + 1f;
      CardUpgradeConstants.AviableEvolveOnLevel = CardStatsGen.AviableEvolveOnLevel;
      CardUpgradeConstants.CardsGetByEvolveOnLevel = CardStatsGen.CardsGetByEvolveOnLevel;

      // The existing dictionaries are cleared rather than left as they are, so a second call does
      // not throw on duplicate keys in Add. Coin prices are keyed by the rarity name string, while
      // the XP table below is keyed by the enum itself.
      if (CardUpgradeConstants.LevelsCoinPrice == null)
        CardUpgradeConstants.LevelsCoinPrice = new Dictionary<string, int[]>();
      else
        CardUpgradeConstants.LevelsCoinPrice.Clear();

      CardUpgradeConstants.LevelsCoinPrice.Add(PlayerRarityTag.Common.ToString(), Common.CCI);
      CardUpgradeConstants.LevelsCoinPrice.Add(PlayerRarityTag.Rare.ToString(), Rare.CCI);
      CardUpgradeConstants.LevelsCoinPrice.Add(PlayerRarityTag.Epic.ToString(), Epic.CCI);
      CardUpgradeConstants.LevelsCoinPrice.Add(PlayerRarityTag.Legendary.ToString(), Legendary.CCI);

      if (CardUpgradeConstants.LevelsXPGaine == null)
        CardUpgradeConstants.LevelsXPGaine = new Dictionary<PlayerRarityTag, int[]>();
      else
        CardUpgradeConstants.LevelsXPGaine.Clear();

      CardUpgradeConstants.LevelsXPGaine.Add(PlayerRarityTag.Common, Common.XPAdd);
      CardUpgradeConstants.LevelsXPGaine.Add(PlayerRarityTag.Rare, Rare.XPAdd);
      CardUpgradeConstants.LevelsXPGaine.Add(PlayerRarityTag.Epic, Epic.XPAdd);
      CardUpgradeConstants.LevelsXPGaine.Add(PlayerRarityTag.Legendary, Legendary.XPAdd);

      // Without Hero data, the Hero constants keep their earlier values and neither table gets a
      // Hero entry.
      if (Hero != null)
      {
        CardUpgradeConstants.HeroMaxLevel = Hero.ML;
        CardUpgradeConstants.BaseCoinPriceHero = Hero.BCP;
        CardUpgradeConstants.HeroEvolvePrice = Hero.EvolveCost;
        CardUpgradeConstants.HeroBaseEvolveLevel = Hero.BaseEvolveLevel;
        CardUpgradeConstants.LevelsCoinPrice.Add(PlayerRarityTag.Hero.ToString(), Hero.CCI);
        CardUpgradeConstants.LevelsXPGaine.Add(PlayerRarityTag.Hero, Hero.XPAdd);
      }
    }

    /// <summary>
    /// An array with fewer than four values gives a default-constructed modifier; any values past
    /// the fourth are ignored.
    /// </summary>
    CardUpgradeConstants.QualityModificator CreateQualityMod(float[] mods)
    {
      if (mods.Length >= 4)
        return new CardUpgradeConstants.QualityModificator(mods[0], mods[1], mods[2], mods[3]);

      return new CardUpgradeConstants.QualityModificator();
    }

    /// <summary>
    /// Needs at least five values; a shorter array gives a default LevelIncrement, and any values
    /// past the fifth are ignored.
    /// </summary>
    CardUpgradeConstants.LevelIncrement CreateLevelIncrement(int[] inc)
    {
      if (inc.Length >= 5)
        return new CardUpgradeConstants.LevelIncrement(inc[0], inc[1], inc[2], inc[3], inc[4]);

      return new CardUpgradeConstants.LevelIncrement();
    }
  }

  [Serializable]
  public class CardsDefinition
  {
    public List<CardDef> Cards;
    Dictionary<CardID, Assets.Scripts.Objects.LeveledCards.Presets.PlayerAvatarDefinition> avatars;

    /// <summary>
    /// The avatar lookup must be built first, because the loop reads it. A card with no avatar is
    /// logged and left out of the array given to the presets. CreateDefinition may still have
    /// changed that card's existing preset. The call on Card comes only after the new definitions
    /// are set.
    /// </summary>
    public void SetDef()
    {
      CreateDictAvatars();
      var cards = new List<CardDefinition>();

      foreach (CardDef r in Cards)
      {
        CardDefinition defin = r.CreateDefinition();
        if (avatars.ContainsKey(defin.ID))
        {
          defin.AvatarDefinition = avatars[defin.ID];
          cards.Add(defin);
        }
        else
        {
          Debug.LogError("Avatar no define for: " + defin.ID);
        }
      }

      Singleton<LeveledCardPresets>.Instance.SetNewCardsDefinitions(cards.ToArray());
      Card.ClearCatchedCard(true);
    }

    /// <summary>
    /// The lookup is rebuilt on every call. If AvatarsDefinition is null, the dictionary stays
    /// empty, so SetDef then drops every card. When a CardId appears twice, the first entry is kept
    /// and later ones are skipped.
    /// </summary>
    void CreateDictAvatars()
    {
      Avatars avatars_def = Singleton<LeveledCardPresets>.Instance.AvatarsDefinition;
      avatars = new Dictionary<CardID, PlayerAvatarDefinition>();
      if (avatars_def == null)
        return;

      foreach (AvatarsAndID r in avatars_def.AvatarsForPlayers)
      {
        if (avatars.ContainsKey(r.CardId))
          continue;
        avatars.Add(r.CardId, r.AvatarDefinition);
      }
    }
  }

  public class CardInfo
  {
    public CardID ID;
    public string AltName = string.Empty;
    public int Count;
    public int level;
    public int AbilitySelected;
  }
}
