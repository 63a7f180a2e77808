/*
 * Card origin regions numbered 0 to 4, with General last.
 */
namespace Assets.Scripts.Objects.LeveledCards.Presets
{
	public enum PlayerOriginTag
  {
    America,
    Africa,
    Asia,
    Europe,
    General
  }
}
