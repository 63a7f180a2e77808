/*
 * Builds a reward tree up to three levels deep that adds random currency and card amounts into
 * lists the caller supplies. Each node first passes its own percent roll and then acts by Type.
 * Currency and Card draw one amount. OR picks one child by weight and forces it to pay out. AND
 * evaluates every child, each with its own roll. ConditionalRewardBase is the currency-only leaf
 * held by Level1. Level1 through Level3 differ only in the child type they hold.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Reward;
using DorlaVia.Utils;
using UnityEngine;
using Random = System.Random;

namespace Assets.Scripts.Data.ConditionalReward
{
    [Serializable]
    public abstract class AConditionalReward : IConditionalReward
    {
        /// <summary>
        /// A percent chance. At 100 or more the roll is skipped and the node always pays out.
        /// </summary>
        [SerializeField] private float _probability = 100f;
        public ConditionalRewardType Type;
        public RandomCurrencyAmount RandomCurrencyAmount;
        public RandomCardAmount RandomCardAmount;
        
        /// <summary>
        /// A single static generator shared by nodes of every derived type.
        /// </summary>
        private static readonly Random Rng = new Random();
        
        public float Probability 
        {
            get => _probability;
            set => _probability = value;
        }

        public void GenerateRewards(ref List<CurrencyAmount> currencyAmounts, ref List<CardAmount> cardAmounts, bool useProbability = true)
        {
            // Example: Probability 25 gives a threshold of 0.25, so a draw of 0.3 returns without
            // adding anything.
            if (useProbability && Probability < 100f && Rng.NextDouble() >= Probability * 0.01f)
            {
                return;
            }
            
            var numOfRewards = GetNumOfRewards();

            switch (Type)
            {
                case ConditionalRewardType.Currency:
                    RandomCurrencyAmount.GetCurrencyAmount(out var currencyID, out var amount);
                    CurrencyAmount.AddCurrencyAmount(ref currencyAmounts, currencyID, amount);
                    break;
                case ConditionalRewardType.Card:
                    CardAmount.AddCardAmount(ref cardAmounts, RandomCardAmount.GenerateCardAmount());
                    break;
                case ConditionalRewardType.OR:
                    if (numOfRewards > 0)
                    {
                        // Each child's own Probability is reused as its weight for the pick.
                        var weights = new float[numOfRewards];

                        for (var i = 0; i < numOfRewards; i++)
                        {
                            weights[i] = GetRewardsAt(i).Probability;
                        }

                        var index = MathHelper.RandomWeighted(weights);
                        
                        // Passing false skips the chosen child's roll, so the one child selected
                        // always adds its reward.
                        GetRewardsAt(index).GenerateRewards(ref currencyAmounts, ref cardAmounts, false);
                    }
                    break;
                case ConditionalRewardType.AND:
                    for (int i = 0; i < numOfRewards; i++)
                    {
                        // Each child keeps its own roll, so every child may independently add its
                        // reward or not.
                        GetRewardsAt(i).GenerateRewards(ref currencyAmounts, ref cardAmounts);
                    }
                    break;
                default:
                    // Reached only for a Type value outside the four handled cases.
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Implementations return null for an index out of range or a null list.
        /// </summary>
        internal abstract IConditionalReward GetRewardsAt(int index);
        internal abstract int GetNumOfRewards();
    }

    [Serializable]
    public class ConditionalRewardBase : RandomCurrencyAmount, IConditionalReward
    {
        [SerializeField] private float _probability = 100f;
        
        private static readonly Random Rng = new Random();
        
        public float Probability
        {
            get => _probability;
            set => _probability = value;
        }

        public void GenerateRewards(ref List<CurrencyAmount> currencyAmounts, ref List<CardAmount> cardAmounts, bool useProbability = true)
        {
            // This roll works the same way as in AConditionalReward but uses its own static
            // generator.
            if (useProbability && Probability < 100f && Rng.NextDouble() >= Probability * 0.01f)
            {
                return;
            }
            // Type is ignored here, and the leaf always draws currency from its inherited
            // RandomCurrencyAmount settings.
            GetCurrencyAmount(out var currencyID, out var amount);
            CurrencyAmount.AddCurrencyAmount(ref currencyAmounts, currencyID, amount);
        }
    }

    [Serializable]
    public class ConditionalRewardLevel1 : AConditionalReward
    {
        public List<ConditionalRewardBase> Rewards = new List<ConditionalRewardBase>();

        internal override IConditionalReward GetRewardsAt(int index)
        {
            if (Rewards != null && index >= 0 && index < Rewards.Count)
            {
                return Rewards[index];
            }
            return null;
        }

        internal override int GetNumOfRewards()
        {
            // A null list counts as zero children, so an OR or AND node then adds nothing.
            return Rewards?.Count ?? 0;
        }
    }
    
    [Serializable]
    public class ConditionalRewardLevel2 : AConditionalReward
    {
        public List<ConditionalRewardLevel1> Rewards = new List<ConditionalRewardLevel1>();

        internal override IConditionalReward GetRewardsAt(int index)
        {
            if (Rewards != null && index >= 0 && index < Rewards.Count)
            {
                return Rewards[index];
            }
            return null;
        }

        internal override int GetNumOfRewards()
        {
            return Rewards?.Count ?? 0;
        }
    }
    
    [Serializable]
    public class ConditionalRewardLevel3 : AConditionalReward
    {
        public List<ConditionalRewardLevel2> Rewards = new List<ConditionalRewardLevel2>();

        internal override IConditionalReward GetRewardsAt(int index)
        {
            if (Rewards != null && index >= 0 && index < Rewards.Count)
            {
                return Rewards[index];
            }
            return null;
        }

        internal override int GetNumOfRewards()
        {
            return Rewards?.Count ?? 0;
        }
    }
}
