/*
 * Works out the smallest and largest number of coins, diamonds and cards of each rarity that a
 * conditional reward can grant. CountRewards on AConditionalReward walks the reward tree
 * recursively. Currency and card leaves become a fresh Amounts with one range filled in, through
 * their own CountRewards overloads. AND nodes sum their children with Amounts.Add, and OR nodes
 * widen them with Amounts.Aggregate. A node whose Probability is below 100 has every minimum of
 * its combined result set to zero before it goes back to its parent.
 */
namespace Assets.Scripts.Utils
{
    using System;
    using Data.ConditionalReward;
    using Core.Dough;
    using Core.Dough.Rewarding;
    using Objects.LeveledCards.Reward;
    using UnityEngine;

    public static class ConditionalRewardExtensions
    {
        /// <summary>
        /// Holds one Min/Max range per counted category. Every field starts as a new zero range, so
        /// a new Amounts is the neutral start value for Add.
        /// </summary>
        [Serializable]
        public class Amounts
        {
            public AmountRange Coins = new AmountRange();
            public AmountRange Diamonds = new AmountRange();
            public AmountRange CommonCards = new AmountRange();
            public AmountRange RareCards = new AmountRange();
            public AmountRange EpicCards = new AmountRange();
            public AmountRange LegendaryCards = new AmountRange();

            /// <summary>
            /// Sums each category range into new objects and leaves both inputs unchanged; e.g.
            /// Coins 10..20 plus 5..5 gives 15..25. Used for AND rewards, where every child counts.
            /// </summary>
            public static Amounts Add(Amounts amounts1, Amounts amounts2)
            {
                return new Amounts()
                {
                    Coins = AmountRange.Add(amounts1.Coins, amounts2.Coins),
                    Diamonds = AmountRange.Add(amounts1.Diamonds, amounts2.Diamonds),
                    CommonCards = AmountRange.Add(amounts1.CommonCards, amounts2.CommonCards),
                    RareCards = AmountRange.Add(amounts1.RareCards, amounts2.RareCards),
                    EpicCards = AmountRange.Add(amounts1.EpicCards, amounts2.EpicCards),
                    LegendaryCards = AmountRange.Add(amounts1.LegendaryCards, amounts2.LegendaryCards)
                };
            }

            /// <summary>
            /// Takes the lowest minimum and the highest maximum per category, e.g. Coins 10..20 and
            /// 5..5 give 5..20. A category that one side lacks is 0..0 there, so its minimum drops
            /// to 0 while its maximum comes from the other side.
            /// </summary>
            public static Amounts Aggregate(Amounts amounts1, Amounts amounts2)
            {
                return new Amounts()
                {
                    Coins = AmountRange.Aggregate(amounts1.Coins, amounts2.Coins),
                    Diamonds = AmountRange.Aggregate(amounts1.Diamonds, amounts2.Diamonds),
                    CommonCards = AmountRange.Aggregate(amounts1.CommonCards, amounts2.CommonCards),
                    RareCards = AmountRange.Aggregate(amounts1.RareCards, amounts2.RareCards),
                    EpicCards = AmountRange.Aggregate(amounts1.EpicCards, amounts2.EpicCards),
                    LegendaryCards = AmountRange.Aggregate(amounts1.LegendaryCards, amounts2.LegendaryCards)
                };
            }

            /// <summary>
            /// Changes this instance in place and keeps the maximums.
            /// </summary>
            public void ZeroMin()
            {
                Coins.ZeroMin();
                Diamonds.ZeroMin();
                CommonCards.ZeroMin();
                RareCards.ZeroMin();
                EpicCards.ZeroMin();
                LegendaryCards.ZeroMin();
            }

            /// <summary>
            /// Sums the four card rarities into a new range on every read, leaving coins and
            /// diamonds out; e.g. Common 2..4 and Rare 0..1 give 2..5.
            /// </summary>
            public AmountRange TotalCards
            {
                get
                {
                    AmountRange cards = new AmountRange();
                    AmountRange[] ranges = new AmountRange[] { CommonCards, RareCards, EpicCards, LegendaryCards };

                    foreach(AmountRange range in ranges)
                    {
                        cards = AmountRange.Add(cards, range);
                    }

                    return cards;
                }
            }
        }

        /// <summary>
        /// Min and Max default to 0. The static helpers return a new range, while ZeroMin and the
        /// counting helpers below change an existing one in place.
        /// </summary>
        [Serializable]
        public class AmountRange
        {
            public int Min;
            public int Max;

            public static AmountRange Add(AmountRange range1, AmountRange range2)
            {
                return new AmountRange() { Min = range1.Min + range2.Min, Max = range1.Max + range2.Max };
            }

            public static AmountRange Aggregate(AmountRange range1, AmountRange range2)
            {
                return new AmountRange() { Min = Mathf.Min(range1.Min, range2.Min), Max = Mathf.Max(range1.Max, range2.Max) };
            }

            public void ZeroMin()
            {
                Min = 0;
            }
        }

        /// <summary>
        /// Starts from an all-zero Amounts, so a Currency or Card node whose random amount is null
        /// counts as nothing granted. AND and OR nodes recurse into each child through this same
        /// method.
        /// </summary>
        public static Amounts CountRewards(this AConditionalReward reward)
        {
            Amounts amounts = new Amounts();

            switch (reward.Type)
            {
                case ConditionalRewardType.Currency:
                    if(reward.RandomCurrencyAmount != null)
                    {
                        amounts = reward.RandomCurrencyAmount.CountRewards();
                    }
                    break;

                case ConditionalRewardType.Card:
                    if (reward.RandomCardAmount != null)
                    {
                        amounts = reward.RandomCardAmount.CountRewards();
                    }
                    break;

                case ConditionalRewardType.AND:
                    // Children are summed onto the zero start value, so an AND with no children
                    // yields all zeros.
                    for (int i = 0; i < reward.GetNumOfRewards(); i++)
                    {
                        AConditionalReward subreward = reward.GetRewardsAt(i) as AConditionalReward;
                        amounts = Amounts.Add(amounts, subreward.CountRewards());
                    }
                    break;

                case ConditionalRewardType.OR:
                    for (int i = 0; i < reward.GetNumOfRewards(); i++)
                    {
                        AConditionalReward subreward = reward.GetRewardsAt(i) as AConditionalReward;
                        // The first child replaces the zero start value instead of being
                        // aggregated with it, because aggregating with 0..0 would force every
                        // minimum to 0. Example: children with Coins 10..20 and 5..8 give 5..20.
                        amounts = i == 0 ? subreward.CountRewards() : Amounts.Aggregate(amounts, subreward.CountRewards());
                    }
                    break;

                default:
                    // Any type other than the four handled ones throws, and the exception ends the
                    // whole count, including the parents' recursion.
                    throw new Exception("Unknown reward type");
            }

            // This runs after the children are combined, so it covers this node's whole subtree,
            // and a parent AND then adds 0 to its minimums for this node. Example: a 50% reward of
            // 10..20 coins counts as 0..20.
            if(reward.Probability < 100f)
            {
                amounts.ZeroMin();
            }

            return amounts;
        }

        /// <summary>
        /// Fills only Coins or Diamonds. Any other currency logs an error and returns all zeros, so
        /// it adds nothing to the totals.
        /// </summary>
        public static Amounts CountRewards(this RandomCurrencyAmount currency)
        {
            Amounts amounts = new Amounts();

            switch (currency.CurrencyID)
            {
                case CurrencyID.Coins:
                    CountCurrencyRewardSingle(currency, ref amounts.Coins);
                    break;

                case CurrencyID.Diamonds:
                    CountCurrencyRewardSingle(currency, ref amounts.Diamonds);
                    break;

                default:
                    Debug.LogErrorFormat("Conditional reward contains currency '{0}', which won't be counted.", currency.CurrencyID);
                    break;
            }

            return amounts;
        }

        /// <summary>
        /// Puts the amount into the range for the card's rarity. An unlisted rarity logs an error
        /// and returns all zeros.
        /// </summary>
        public static Amounts CountRewards(this RandomCardAmount cards)
        {
            Amounts amounts = new Amounts();

            switch (cards.Rarity)
            {
                case Objects.LeveledCards.Presets.PlayerRarityTag.Common:
                    CountCardRewardSingle(cards, ref amounts.CommonCards);
                    break;

                case Objects.LeveledCards.Presets.PlayerRarityTag.Rare:
                    CountCardRewardSingle(cards, ref amounts.RareCards);
                    break;

                case Objects.LeveledCards.Presets.PlayerRarityTag.Epic:
                    CountCardRewardSingle(cards, ref amounts.EpicCards);
                    break;

                case Objects.LeveledCards.Presets.PlayerRarityTag.Legendary:
                    CountCardRewardSingle(cards, ref amounts.LegendaryCards);
                    break;

                default:
                    Debug.LogErrorFormat("Conditional reward contains card of rarity '{0}', which won't be counted.", cards.Rarity);
                    break;
            }

            return amounts;
        }

        /// <summary>
        /// Random amounts add MinAmount and MaxAmount to the two ends. Fixed ones add Amount to
        /// both ends, so a fixed 3 turns 0..0 into 3..3.
        /// </summary>
        private static void CountCardRewardSingle(RandomCardAmount cards, ref AmountRange target)
        {
            if (cards.IsRandom)
            {
                target.Min += cards.MinAmount;
                target.Max += cards.MaxAmount;
            }
            else
            {
                target.Min += cards.Amount;
                target.Max += cards.Amount;
            }
        }

        /// <summary>
        /// Works like the card version, but each amount is cast to int before it is added to the
        /// range.
        /// </summary>
        private static void CountCurrencyRewardSingle(RandomCurrencyAmount currency, ref AmountRange target)
        {
            if (currency.IsRandom)
            {
                target.Min += (int)currency.MinAmount;
                target.Max += (int)currency.MaxAmount;
            }
            else
            {
                target.Min += (int)currency.Amount;
                target.Max += (int)currency.Amount;
            }
        }
    }
}
