/*
 * Rule deciding whether a list of cards qualifies.
 */
using Assets.Scripts.Objects.LeveledCards;
using System.Collections.Generic;

namespace Assets.Scripts.Data.LiveOps
{
  public interface ILiveOpsRequirement
  {
    bool IsPassed(List<Card> cards);
  }
}
