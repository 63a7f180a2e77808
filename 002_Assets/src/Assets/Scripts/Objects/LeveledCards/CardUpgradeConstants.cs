/*
 * Holds the tuning tables for card progression and the static lookups that read them: the maximum
 * level for each rarity, the coin and card-copy prices of each upgrade, the XP each upgrade
 * grants, the levels that unlock slots, and the stat growth factor. Most lookups turn a target
 * level L into table index L - 2, capped at the last entry, so levels past a table's end reuse its
 * final value. Readiness checks combine these tables with the cached Card and its Data (owned
 * flag, level, copies owned). For evolving they also read the player's profile level from
 * PlayfabManager. All of this state is public, static and mutable, and every caller shares it.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;

namespace Assets.Scripts.Objects.LeveledCards
{
    using System.Collections.Generic;
    using Assets.Scripts.Objects.LeveledCards.Presets;
    using Data.Cards;
    using global::DorlaVia.Server;
    using global::DorlaVia.Server.Playfab;
    using global::DorlaVia.Utils;
    using UnityEngine;

    public class CardUpgradeConstants
    {
        /// <summary>
        /// Minimum player profile level at which IsEvolveUnlocked returns true.
        /// </summary>
        public static int AviableEvolveOnLevel = 5;

        /// <summary>
        /// Highest level a card of each rarity can reach. IsUpgradable allows an upgrade only while
        /// the card's level is strictly below this value, so a Common card stops at 40.
        /// </summary>
        public static int CommonMaxLevel = 40;
        public static int RareMaxLevel = 30;
        public static int EpicMaxLevel = 12;
        public static int LegendaryMaxLevel = 6;
        public static int HeroMaxLevel = 6;
        
        /// <summary>
        /// Lowest level GetUpgradeCoinPrice will price. Smaller levels are raised to this value,
        /// which keeps the table index level - 2 from going negative.
        /// </summary>
        public static int MinBaseCoinLevel = 2;
        /// <summary>
        /// Base coin cost for each rarity. Each LevelsCoinPrice entry adds a level-specific amount
        /// to it, and GetCoinBasePrice returns it unchanged.
        /// </summary>
        public static int BaseCoinPriceCommon = 200;
        public static int BaseCoinPriceRare = 1000;
        public static int BaseCoinPriceEpic = 10000;
        public static int BaseCoinPriceLegendary = 40000;
        public static int BaseCoinPriceHero = 1000000;
        
        public static int CommonEvolvePrice = 0;
        public static int RareEvolvePrice = 0;
        public static int EpicEvolvePrice = 0;
        public static int LegendaryEvolvePrice = 0;
        public static int HeroEvolvePrice = 0;
        
        /// <summary>
        /// Owned copies that GetEvolveCardsPrice demands for an evolve. IsReadyToEvolve compares
        /// this against NumOfCardsOwned.
        /// </summary>
        public static int CommonEvolvePriceCards = 38;
        public static int RareEvolvePriceCards = 38;
        public static int EpicEvolvePriceCards = 38;
        public static int LegendaryEvolvePriceCards = 38;
        public static int HeroEvolvePriceCards = 20;
        
        /// <summary>
        /// Has no initializer, so it stays null until some code assigns it.
        /// </summary>
        public static int[] CardsGetByEvolveOnLevel;

        /// <summary>
        /// Maps a rarity to the level a card must reach before IsReadyToEvolve lets it evolve. A
        /// rarity outside the five cases falls through to 5 instead of throwing, unlike
        /// GetMaxLevel.
        /// </summary>
        public static int GetBaseEvolveLevel(PlayerRarityTag rarity)
        {
            switch (rarity)
            {
                case PlayerRarityTag.Common:
                    return CommonBaseEvolveLevel;
                case PlayerRarityTag.Rare:
                    return RareBaseEvolveLevel;
                case PlayerRarityTag.Epic:
                    return EpicBaseEvolveLevel;
                case PlayerRarityTag.Legendary:
                    return LegendaryBaseEvolveLevel;
                case PlayerRarityTag.Hero:
                    return HeroBaseEvolveLevel;
            }

            return 5;
        }
     
   
        /// <summary>
        /// GetBaseEvolveLevel reads these at call time, so declaring them after the method is
        /// harmless. Hero cards can evolve from level 3; the other rarities from level 5.
        /// </summary>
        public static int CommonBaseEvolveLevel =5;
        public static int RareBaseEvolveLevel = 5;
        public static int EpicBaseEvolveLevel = 5;
        public static int LegendaryBaseEvolveLevel = 5;
        public static int HeroBaseEvolveLevel = 3;

        /// <summary>
        /// Per-level growth factor for fighter stats. GetFighterLevelStats applies it as a compound
        /// power, so each level adds 10% over the previous one.
        /// </summary>
        public static float LevelMultiplicator = 1.1f;

        /// <summary>
        /// Copies needed to upgrade, indexed by target level - 2 in GetNeededCardsForLevelUpgrade.
        /// Reaching level 2 costs 2 copies and level 5 costs 20. Any level from 13 up costs the
        /// last entry, 5000.
        /// </summary>
        public static int[] LevelsCardPrice =  new int[]
        {
            2,5,10,20,50,100,200,400,800,1000,2000,5000
        };       
        
        /// <summary>
        /// Profile levels at which each extra card slot opens. GetUnlockedSlotsByLevel counts how
        /// many of these a given level has reached.
        /// </summary>
        public static int[] CardSlotLevelUnlock =
        {
           10,20,30,40,50,60
        };

        /// <summary>
        /// Profile levels at which each active card slot opens, in ascending order.
        /// ActivePlayersSlots counts the entries at or below a level, and the index-based lookups
        /// below read entry n for slot n + 1.
        /// </summary>
        public static int[] ActiveCardLevelUnlock =
        {
            5,20,30,40,50,60
        };
        /// <summary>
        /// Coin cost of an upgrade, keyed by the rarity's ToString() name. Each array holds 29
        /// entries, for target levels 2 to 30 as the trailing comments mark. Static field
        /// initializers run in textual order, so this table must stay below the BaseCoinPrice
        /// fields it adds to; placed above them, it would read them as 0. Example: a Rare card
        /// going to level 5 reads index 3, which is 1000 + 75 = 1075 coins. Common cards can reach
        /// level 40, and levels past 30 reuse the last entry.
        /// </summary>
        public static Dictionary<string, int[]> LevelsCoinPrice = new Dictionary<string, int[]>()
        {
            {
                PlayerRarityTag.Common.ToString(), new[]
                {
                    BaseCoinPriceCommon+2, //2
                    BaseCoinPriceCommon+5, //3
                    BaseCoinPriceCommon+25, //4
                    BaseCoinPriceCommon+75, //5
                    BaseCoinPriceCommon+175, //6
                    BaseCoinPriceCommon+1764, //7
                    BaseCoinPriceCommon+4983, //8
                    BaseCoinPriceCommon+7222, //9
                    BaseCoinPriceCommon+17596, //10
                    BaseCoinPriceCommon+23935, //11
                    BaseCoinPriceCommon+29498, //12
                    BaseCoinPriceCommon+59973, //13
                    BaseCoinPriceCommon+79489, //14
                    BaseCoinPriceCommon+106142, //15
                    BaseCoinPriceCommon+141634, //16
                    BaseCoinPriceCommon+188736, //17
                    BaseCoinPriceCommon+260381, //18
                    BaseCoinPriceCommon+389067, //19
                    BaseCoinPriceCommon+578281, //20
                    BaseCoinPriceCommon+609000, //21
                    BaseCoinPriceCommon+609010, //22
                    BaseCoinPriceCommon+609010, //23
                    BaseCoinPriceCommon+609010, //24
                    BaseCoinPriceCommon+609010, //25
                    BaseCoinPriceCommon+609010, //26
                    BaseCoinPriceCommon+609010, //27
                    BaseCoinPriceCommon+609010, //28
                    BaseCoinPriceCommon+609010, //29
                    BaseCoinPriceCommon+609010, //30
                    
                }
            },
            {
                PlayerRarityTag.Rare.ToString(), new[]
                {
                    BaseCoinPriceRare+2, //2
                    BaseCoinPriceRare+5, //3
                    BaseCoinPriceRare+25, //4
                    BaseCoinPriceRare+75, //5
                    BaseCoinPriceRare+175, //6
                    BaseCoinPriceRare+1764, //7
                    BaseCoinPriceRare+4983, //8
                    BaseCoinPriceRare+7222, //9
                    BaseCoinPriceRare+17596, //10
                    BaseCoinPriceRare+23935, //11
                    BaseCoinPriceRare+29498, //12
                    BaseCoinPriceRare+59973, //13
                    BaseCoinPriceRare+79489, //14
                    BaseCoinPriceRare+106142, //15
                    BaseCoinPriceRare+141634, //16
                    BaseCoinPriceRare+188736, //17
                    BaseCoinPriceRare+260381, //18
                    BaseCoinPriceRare+389067, //19
                    BaseCoinPriceRare+578281, //20
                    BaseCoinPriceRare+609000, //21
                    BaseCoinPriceRare+609010, //22
                    BaseCoinPriceRare+609010, //23
                    BaseCoinPriceRare+609010, //24
                    BaseCoinPriceRare+609010, //25
                    BaseCoinPriceRare+609010, //26
                    BaseCoinPriceRare+609010, //27
                    BaseCoinPriceRare+609010, //28
                    BaseCoinPriceRare+609010, //29
                    BaseCoinPriceRare+609010, //30
                    
                }
            },
            {
                PlayerRarityTag.Epic.ToString(), new[]
                {
                    BaseCoinPriceEpic+2, //2
                    BaseCoinPriceEpic+5, //3
                    BaseCoinPriceEpic+25, //4
                    BaseCoinPriceEpic+75, //5
                    BaseCoinPriceEpic+175, //6
                    BaseCoinPriceEpic+1764, //7
                    BaseCoinPriceEpic+4983, //8
                    BaseCoinPriceEpic+7222, //9
                    BaseCoinPriceEpic+17596, //10
                    BaseCoinPriceEpic+23935, //11
                    BaseCoinPriceEpic+29498, //12
                    BaseCoinPriceEpic+59973, //13
                    BaseCoinPriceEpic+79489, //14
                    BaseCoinPriceEpic+106142, //15
                    BaseCoinPriceEpic+141634, //16
                    BaseCoinPriceEpic+188736, //17
                    BaseCoinPriceEpic+260381, //18
                    BaseCoinPriceEpic+389067, //19
                    BaseCoinPriceEpic+578281, //20
                    BaseCoinPriceEpic+609000, //21
                    BaseCoinPriceEpic+609010, //22
                    BaseCoinPriceEpic+609010, //23
                    BaseCoinPriceEpic+609010, //24
                    BaseCoinPriceEpic+609010, //25
                    BaseCoinPriceEpic+609010, //26
                    BaseCoinPriceEpic+609010, //27
                    BaseCoinPriceEpic+609010, //28
                    BaseCoinPriceEpic+609010, //29
                    BaseCoinPriceEpic+609010, //30
                    
                }
            },
            {
                PlayerRarityTag.Legendary.ToString(), new[]
                {
                    BaseCoinPriceLegendary+2, //2
                    BaseCoinPriceLegendary+5, //3
                    BaseCoinPriceLegendary+25, //4
                    BaseCoinPriceLegendary+75, //5
                    BaseCoinPriceLegendary+175, //6
                    BaseCoinPriceLegendary+1764, //7
                    BaseCoinPriceLegendary+4983, //8
                    BaseCoinPriceLegendary+7222, //9
                    BaseCoinPriceLegendary+17596, //10
                    BaseCoinPriceLegendary+23935, //11
                    BaseCoinPriceLegendary+29498, //12
                    BaseCoinPriceLegendary+59973, //13
                    BaseCoinPriceLegendary+79489, //14
                    BaseCoinPriceLegendary+106142, //15
                    BaseCoinPriceLegendary+141634, //16
                    BaseCoinPriceLegendary+188736, //17
                    BaseCoinPriceLegendary+260381, //18
                    BaseCoinPriceLegendary+389067, //19
                    BaseCoinPriceLegendary+578281, //20
                    BaseCoinPriceLegendary+609000, //21
                    BaseCoinPriceLegendary+609010, //22
                    BaseCoinPriceLegendary+609010, //23
                    BaseCoinPriceLegendary+609010, //24
                    BaseCoinPriceLegendary+609010, //25
                    BaseCoinPriceLegendary+609010, //26
                    BaseCoinPriceLegendary+609010, //27
                    BaseCoinPriceLegendary+609010, //28
                    BaseCoinPriceLegendary+609010, //29
                    BaseCoinPriceLegendary+609010, //30
                    
                }
            },
            {
                PlayerRarityTag.Hero.ToString(), new[]
                {
                    BaseCoinPriceHero+2, //2
                    BaseCoinPriceHero+5, //3
                    BaseCoinPriceHero+25, //4
                    BaseCoinPriceHero+75, //5
                    BaseCoinPriceHero+175, //6
                    BaseCoinPriceHero+1764, //7
                    BaseCoinPriceHero+4983, //8
                    BaseCoinPriceHero+7222, //9
                    BaseCoinPriceHero+17596, //10
                    BaseCoinPriceHero+23935, //11
                    BaseCoinPriceHero+29498, //12
                    BaseCoinPriceHero+59973, //13
                    BaseCoinPriceHero+79489, //14
                    BaseCoinPriceHero+106142, //15
                    BaseCoinPriceHero+141634, //16
                    BaseCoinPriceHero+188736, //17
                    BaseCoinPriceHero+260381, //18
                    BaseCoinPriceHero+389067, //19
                    BaseCoinPriceHero+578281, //20
                    BaseCoinPriceHero+609000, //21
                    BaseCoinPriceHero+609010, //22
                    BaseCoinPriceHero+609010, //23
                    BaseCoinPriceHero+609010, //24
                    BaseCoinPriceHero+609010, //25
                    BaseCoinPriceHero+609010, //26
                    BaseCoinPriceHero+609010, //27
                    BaseCoinPriceHero+609010, //28
                    BaseCoinPriceHero+609010, //29
                    BaseCoinPriceHero+609010, //30
                    
                }
            },
        };

        /// <summary>
        /// XP granted for an upgrade, keyed by the rarity enum itself, with 29 entries for target
        /// levels 2 to 30. GetXPFromUpgrade reads it with the same level - 2 index and end cap.
        /// Common XP rises by 15 per level to 140 at level 10 and stays there.
        /// </summary>
        public static Dictionary<PlayerRarityTag, int[]> LevelsXPGaine = new Dictionary<PlayerRarityTag, int[]>()
            {
                {PlayerRarityTag.Common, new []    
                {
                    20,  //2
                    35,  //3
                    50,  //4
                    65,  //5
                    80,  //6
                    95,  //7
                    110,  //8
                    125,  //9
                    140,  //10
                    140, //11
                    140, //12
                    140, //13
                    140, //14
                    140, //15
                    140, //16
                    140, //17
                    140, //18
                    140, //19
                    140, //20
                    140, //21
                    140, //22
                    140, //23
                    140, //24
                    140, //25
                    140, //26
                    140, //27
                    140, //28
                    140, //29
                    140, //30    
                }},
                {PlayerRarityTag.Rare, new []    
                {
                    40,  //2
                    70,  //3
                    100,  //4
                    130,  //5
                    160,  //6
                    190,  //7
                    220,  //8
                    250,  //9
                    280,  //10
                    280,  //11
                    280,  //12
                    280,  //13
                    280,  //14
                    280,  //15
                    280,  //16
                    280,  //17
                    280,  //18
                    280,  //19
                    280,  //20
                    280,  //21
                    280,  //22
                    280,  //23
                    280,  //24
                    280,  //25
                    280,  //26
                    280,  //27
                    280,  //28
                    280,  //29
                    280,  //30    
                }},
                {PlayerRarityTag.Epic, new []    
                {
                    80,  //2
                    140,  //3
                    200,  //4
                    260,  //5
                    320,  //6
                    380,  //7
                    440,  //8
                    500,  //9
                    560,  //10
                    560, //11
                    560, //12
                    560, //13
                    560, //14
                    560, //15
                    560, //16
                    560, //17
                    560, //18
                    560, //19
                    560, //20
                    560, //21
                    560, //22
                    560, //23
                    560, //24
                    560, //25
                    560, //26
                    560, //27
                    560, //28
                    560, //29
                    560, //30    
                }},
                {PlayerRarityTag.Legendary, new []    
                {
                    320,  //2
                    560,  //3
                    800,  //4
                    1040,  //5
                    1280,  //6
                    1520,  //7
                    1760,  //8
                    2000,  //9
                    2240,  //10
                    2240, //11
                    2240, //12
                    2240, //13
                    2240, //14
                    2240, //15
                    2240, //16
                    2240, //17
                    2240, //18
                    2240, //19
                    2240, //20
                    2240, //21
                    2240, //22
                    2240, //23
                    2240, //24
                    2240, //25
                    2240, //26
                    2240, //27
                    2240, //28
                    2240, //29
                    2240, //30    
                }},
                {PlayerRarityTag.Hero, new []    
                {
                    320,  //2
                    560,  //3
                    800,  //4
                    1040,  //5
                    1280,  //6
                    1520,  //7
                    1760,  //8
                    2000,  //9
                    2240,  //10
                    2240, //11
                    2240, //12
                    2240, //13
                    2240, //14
                    2240, //15
                    2240, //16
                    2240, //17
                    2240, //18
                    2240, //19
                    2240, //20
                    2240, //21
                    2240, //22
                    2240, //23
                    2240, //24
                    2240, //25
                    2240, //26
                    2240, //27
                    2240, //28
                    2240, //29
                    2240, //30    
                }}
            };

        /// <summary>
        /// Counts the thresholds in ActiveCardLevelUnlock at or below the given profile level.
        /// Level 25 passes 5 and 20, giving 2 slots; any level below 5 gives 0.
        /// </summary>
        public static int ActivePlayersSlots(int level)
        {
            int count = 0;

            for (int i = 0; i < ActiveCardLevelUnlock.Length; i++)
            {
                if (ActiveCardLevelUnlock[i] <= level )
                {
                    count += 1; 
                }
            }

            return count;
        }  
        
        /// <summary>
        /// Returns the profile level that opens the active slot at this index. An index outside 0
        /// to 5 throws IndexOutOfRangeException.
        /// </summary>
        public static int GetLevelToUnlockSlot(int index)
        {
            return ActiveCardLevelUnlock[index];
        }

        /// <summary>
        /// A level below 2 indexes outside the table and throws; a level past its end gives the
        /// last entry.
        /// </summary>
        public static int GetXPFromUpgrade(PlayerRarityTag rarity, int level)
        {
            // Example: a Rare card reaching level 4 reads index 2 and grants 100 XP. A level of 40
            // is capped at index 28, the last entry, and grants 280.
            return LevelsXPGaine[rarity][Mathf.Min(level - 2, LevelsXPGaine[rarity].Length - 1)];
        }
        
        /// <summary>
        /// Inverse of ActivePlayersSlots for a slot count. Passing 2 returns 20, the level that
        /// opened the second slot; passing 0, or more than 6, throws.
        /// </summary>
        public static int GetProfileLevelByActivePlayersSlots(int activeSlots)
        {
            return ActiveCardLevelUnlock[activeSlots - 1];
        }

        /// <summary>
        /// Holds the pair of computed stats that GetFighterLevelStats returns, with the constructor
        /// taking damage first and health second.
        /// </summary>
        public class FighterLevelStats
        {
            public int Damage;
            public int Health;

            public FighterLevelStats(int damage, int health)
            {
                Damage = damage;
                Health = health;
            }
        }
        
        
        /// <summary>
        /// Uses the level stored in the card's cached data; the formula is in the overload below.
        /// </summary>
        public static FighterLevelStats GetFighterLevelStats(CardID cardID)
        {
            return GetFighterLevelStats(cardID, CardData.GetCachedCardData(cardID).Level);
        }
        public static FighterLevelStats GetFighterLevelStats(CardID cardID, int level)
        {
            Card card = Card.GetCachedCard(cardID);
            // Level 1 and below use exponent 0, so the definition's base stats come back
            // unchanged. Level n scales the base stats by 1.1^(n-1).
            level = Mathf.Max(level - 1, 0);
            // Both stats are floored after scaling, so fractional gains are dropped rather than
            // rounded. For example, a base of 100 at level 2 gives 110.
            var hp = (int) Mathf.Floor(card.Definition.Health * Mathf.Pow(LevelMultiplicator, level));
            var damage = (int) Mathf.Floor(card.Definition.Damage * Mathf.Pow(LevelMultiplicator, level));
            var returnStats = new FighterLevelStats(damage, hp);
            return returnStats;
        }
       
        /// <summary>
        /// Plain value holder for per-level stat increments; the constructor only copies its
        /// arguments.
        /// </summary>
        public struct LevelIncrement
        {
            public int Quality;
            public int Attack;
            public int Speed;
            public int Defense;
            public int Goal;

            public LevelIncrement(int quality, int attack, int speed, int defense, int goal)
            {
                Quality = quality;
                Attack = attack;
                Speed = speed;
                Defense = defense;
                Goal = goal;
            }
        }

        /// <summary>
        /// Plain value holder for per-stat float coefficients, filled in the same attack, speed,
        /// defense, goal order as LevelIncrement.
        /// </summary>
        public struct QualityModificator
        {
            public float Attack;
            public float Speed;
            public float Defense;
            public float Goal;

            public QualityModificator(float attackCoef, float speedCoef, float defenseCoef, float goalCoef)
            {
                Attack = attackCoef;
                Speed = speedCoef;
                Defense = defenseCoef;
                Goal = goalCoef;
            }
        }

        
        /// <summary>
        /// Prices an upgrade to the given target level for this card's rarity. The dictionary
        /// lookup uses the rarity's string name, so a rarity with no entry throws
        /// KeyNotFoundException.
        /// </summary>
        public static int GetUpgradeCoinPrice(Card card, int level)
        {
            // Levels 0 and 1 are priced as level 2, the first table entry.
            if (level < MinBaseCoinLevel)
            {
                level = MinBaseCoinLevel;
            }
            int[] arr = LevelsCoinPrice[card.Definition.Rarity.ToString()];
            return arr[Mathf.Min(level - 2, arr.Length - 1)];
        }

        /// <summary>
        /// Prices the card's next level: a card at level 4 is priced for level 5.
        /// </summary>
        public static int GetUpgradeCoinPrice(CardID cardId)
        {
            var card = Card.GetCachedCard(cardId);
            return GetUpgradeCoinPrice(card, card.Data.Level+1);
        }
        
        /// <summary>
        /// Looks up the cached card and prices the given target level, with the same clamping as
        /// the Card overload.
        /// </summary>
        public static int GetUpgradeCoinPrice(CardID cardId, int level)
        {
            var card = Card.GetCachedCard(cardId);
            return GetUpgradeCoinPrice(card, level);
        }

        /// <summary>
        /// Returns false when no cached card exists for the ID; otherwise defers to the Card
        /// overload.
        /// </summary>
        public static bool IsUpgradable(CardID cardID)
        {
            var card = Card.GetCachedCard(cardID);
            if (card == null)
            {
                return false;
            }
            return IsUpgradable(card);
        }

        /// <summary>
        /// True only when the card exists, is owned, is below its rarity's maximum level, and owns
        /// enough copies to cover the next level's card price. Coins are not checked here. Example:
        /// a card at level 3 needs GetNeededCardsForLevelUpgrade(4), which is 10 copies.
        /// </summary>
        public static bool IsReadyToUprgrade(CardID cardID)
        {
            var card = Card.GetCachedCard(cardID);
            if (card != null && card.Data.Owned)
            {
                if (IsUpgradable(card))
                {
                    int numOfOwned = card.Data.NumOfCardsOwned;
                    int neededCards = GetNeededCardsForLevelUpgrade(card.Data.Level + 1);
                    if (numOfOwned >= neededCards)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
            
        /// <summary>
        /// Rejects missing data, unowned cards and missing definitions before comparing the level
        /// with GetMaxLevel. This matters because GetMaxLevel would otherwise dereference a null
        /// definition.
        /// </summary>
        public static bool IsUpgradable(Card card)
        {
            if (card.Data == null || !card.Data.Owned || card.Definition == null)
            {
                return false;
            }

            return card.Data.Level < GetMaxLevel(card.Definition);
        }
        /// <summary>
        /// Throws ArgumentOutOfRangeException for any rarity outside the five handled cases.
        /// </summary>
        public static int GetMaxLevel(CardDefinition cardDef)
        {
            var playerRarity = cardDef.Rarity;
            switch (playerRarity)
            {
                case PlayerRarityTag.Common:
                    return CommonMaxLevel;

                case PlayerRarityTag.Rare:
                    return RareMaxLevel;
                    
                case PlayerRarityTag.Epic:
                    return EpicMaxLevel;

                case PlayerRarityTag.Legendary:
                    return LegendaryMaxLevel;

                case PlayerRarityTag.Hero:
                    return HeroMaxLevel;

                default:
                    throw new ArgumentOutOfRangeException("playerRarity");
            }
        }

        /// <summary>
        /// Raises the target level to at least 2, then converts it to an index capped at the
        /// table's end. As a result, levels 0, 1 and 2 all cost 2 copies.
        /// </summary>
        public static int GetNeededCardsForLevelUpgrade(int level)
        {
            
            if (level < 2)
            {
                level = 2;
            }
            level = Mathf.Min(LevelsCardPrice.Length-1, level - 2);
            return LevelsCardPrice[level];
        }


        /// <summary>
        /// Counts the entries of CardSlotLevelUnlock at or below the level. Level 35 passes 10, 20
        /// and 30, giving 3.
        /// </summary>
        public static int GetUnlockedSlotsByLevel(int level)
        {
            var result = 0;
            for (int i = 0; i < CardSlotLevelUnlock.Length; i++)
            {
                if (CardSlotLevelUnlock[i] <= level)
                {
                    result++;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Returns the bare base price for a rarity, without any level increment from
        /// LevelsCoinPrice. Unknown rarities throw.
        /// </summary>
        private static int GetCoinBasePrice(PlayerRarityTag playerRarity)
        {
            switch (playerRarity)
            {
                case PlayerRarityTag.Common:
                    return BaseCoinPriceCommon;

                case PlayerRarityTag.Rare:
                    return BaseCoinPriceRare;

                case PlayerRarityTag.Epic:
                    return BaseCoinPriceEpic;

                case PlayerRarityTag.Legendary:
                    return BaseCoinPriceLegendary;

                case PlayerRarityTag.Hero:
                    return BaseCoinPriceHero;

                default:
                    throw new ArgumentOutOfRangeException("playerRarity");
            }
        }
        
        /// <summary>
        /// Copies required for an evolve: 38 for most rarities and 20 for Hero. Unknown rarities
        /// throw.
        /// </summary>
        public static int GetEvolveCardsPrice(PlayerRarityTag playerRarity)
        {
            switch (playerRarity)
            {
                case PlayerRarityTag.Common:
                    return CommonEvolvePriceCards;

                case PlayerRarityTag.Rare:
                    return RareEvolvePriceCards;

                case PlayerRarityTag.Epic:
                    return EpicEvolvePriceCards;

                case PlayerRarityTag.Legendary:
                    return LegendaryEvolvePriceCards;

                case PlayerRarityTag.Hero:
                    return HeroEvolvePriceCards;

                default:
                    throw new ArgumentOutOfRangeException("playerRarity");
            }
        }

        /// <summary>
        /// Steps the multiplier up by level band, assuming limit1 &lt; limit2 &lt; limit3, with
        /// each bound exclusive. With limits 5, 10 and 20, level 4 gives 1, level 12 gives 1.6 and
        /// level 20 gives 2.
        /// </summary>
        private static float GetAbilityMultiplier(int level, int limit1, int limit2, int limit3)
        {
            if (level < limit1)
            {
                return 1f;
            }
            if (level < limit2)
            {
                return 1.3f;
            }
            if (level < limit3)
            {
                return 1.6f;
            }
            return 2f;
        }

        /// <summary>
        /// Compares the player's profile level, taken from the PlayfabManager singleton, with
        /// AviableEvolveOnLevel; the card's own level plays no part here.
        /// </summary>
        public static bool IsEvolveUnlocked()
        {
            return Singleton<PlayfabManager>.Instance.Player.Level >= AviableEvolveOnLevel;
        }
        
        /// <summary>
        /// Requires, in this order: evolving unlocked for the profile, the card at or above its
        /// rarity's base evolve level, enough owned copies, and the evolution target card unlocked.
        /// Example: a Hero card needs level 3 and 20 copies; a Common card needs level 5 and 38.
        /// </summary>
        public static bool IsReadyToEvolve(Card card)
        {
            if(!IsEvolveUnlocked())
            {
                return false;
            }
            
            int maxLevelForCurrentEvolve = GetBaseEvolveLevel(card.Definition.Rarity);
            int numOfCardsForEvolution = GetEvolveCardsPrice(card.Definition.Rarity);

            if (card.Data.Level < maxLevelForCurrentEvolve || card.Data.NumOfCardsOwned < numOfCardsForEvolution)
            {
                return false;
            }

            CardDefinition cardDefinition = card.Definition;

            if (cardDefinition == null)
            {
                return false;
            }
            // Looks up the card this one evolves into. The result depends on that card's Unlocked
            // flag, not on this card's.
            Card cardEvolution = Card.GetCachedCard(cardDefinition.Evolution);

            return cardEvolution.Unlocked;
        }
    }
}
