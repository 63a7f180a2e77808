/*
 * Serializable entry pairing a card identifier with its avatar definition.
 */
using Assets.Scripts.Objects.LeveledCards.Presets;
using System;

namespace Assets.Scripts.Playfab.Data
{
  [Serializable]
  public struct AvatarsAndID
  {
    public PlayerAvatarDefinition AvatarDefinition;
    public CardID CardId;
  }
}
