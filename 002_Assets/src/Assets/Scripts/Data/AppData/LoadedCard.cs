/*
 * Pairs a card's string identifier with its level.
 */
using Assets.Scripts.Objects.LeveledCards.Presets;
using UnityEngine;
namespace Assets.Scripts.Data.AppData
{
  public struct LoadedCard
  {
    public string ID;
    public int    Level;
  }
}
