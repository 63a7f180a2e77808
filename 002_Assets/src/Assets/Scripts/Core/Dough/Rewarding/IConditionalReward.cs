/*
 * Reward node kinds, a plain reward or an OR/AND combination, and a contract that writes generated
 * currency amounts into a ref list, optionally gated by Probability.
 */
using System;

namespace Assets.Scripts.Core.Dough.Rewarding
{
    [Serializable]
    public enum ConditionalRewardType
    {
        Reward,
        OR,
        AND
    }

    public interface IConditionalReward
    {
        float Probability { get; set; }

        void GenerateCurrencyAmounts(
          ref global::System.Collections.Generic.List<CurrencyAmount> currencyAmounts,
          bool useProbability = true);
    }
}
