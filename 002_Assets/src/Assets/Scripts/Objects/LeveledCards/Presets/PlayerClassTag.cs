/*
 * Card races; None is -1, so the default value 0 is Orcs.
 */
namespace Assets.Scripts.Objects.LeveledCards.Presets
{
  public enum PlayerClassTag
  {
        None = -1,
        Orcs,
		Undeads,
		Elves,
		Dwarfs,
		Humans
	}

}
