/*
 * Card group tags numbered from Weak (0) to Unique (5).
 */
namespace Assets.Scripts.Objects.LeveledCards.Presets
{
  public enum PlayerGroupTag
  {
    Weak,
    Normal,
    Good,
    Great,
    Legendary,
    Unique
  }
}
