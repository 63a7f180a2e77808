/*
 * Records a card identifier and how many of it were bought.
 */
using Assets.Scripts.Objects.LeveledCards.Presets;
using UnityEngine;
namespace Assets.Scripts.Data.Offers
{
  public struct CardOffer
  {
    public CardID cardID;
    public int numBought;
  }
}
