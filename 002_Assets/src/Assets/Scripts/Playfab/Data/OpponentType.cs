/*
 * Opponent kinds; Player is 0 and therefore the default.
 */
namespace Assets.Scripts.Playfab.Data
{
    public enum OpponentType
    {
        Player, Boss
    }
}
