/*
 * Attack styles; Normal is 0, the default, followed by Splash and All.
 */
namespace Assets.Scripts.Objects.LeveledCards.Presets
{
  public enum PlayerAttackType
  {
    Normal,
    Splash,
    All
  }
}
