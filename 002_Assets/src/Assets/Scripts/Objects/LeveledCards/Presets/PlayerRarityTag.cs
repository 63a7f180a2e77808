/*
 * Card rarities numbered from Common (0) to Hero (4).
 */
namespace Assets.Scripts.Objects.LeveledCards.Presets
{
  public enum PlayerRarityTag
  {
		Common,
		Rare,
		Epic,
		Legendary,
    Hero
	}

}
