/*
 * Reward node kinds (Currency, Card, OR, AND) and a contract that writes generated currency and
 * card amounts into two ref lists supplied by the caller, optionally gated by Probability.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards;
using UnityEngine;
namespace Assets.Scripts.Data.ConditionalReward
{
  [Serializable]
  public enum ConditionalRewardType
  {
    Currency,
    Card,
    OR,
    AND
  }

  public interface IConditionalReward
  {
    float Probability{get; set;}

    void GenerateRewards(
      ref List<Assets.Scripts.Core.Dough.CurrencyAmount> currencyAmounts,
      ref List<CardAmount> cardAmounts,
      bool useProbability = true);
  }
}
