/*
 * Team positions, with Attack as 0 and GoalKeeper as 3.
 */
namespace Assets.Scripts.Objects.LeveledCards.Presets
{
	public enum PlayerTeamTag
	{
		Attack,
		Defense,
		Midfielder,
    GoalKeeper
  }

}
