/*
 * Queries attack, jump and speed values for a given card level.
 */
namespace Assets.Scripts.Objects.LeveledCards
{
    public interface IHasLeveledStats
    {
        int GetAttackAtLevel(int level);

        int GetJumpAtLevel(int level);

        int GetSpeedAtLevel(int level);
    }
}
