/*
 * Player slots in lowercase with the same values as PlayerIndex: none 0, player1 1, player2 2.
 */
namespace Assets.Scripts.Objects.Player
{
    public enum Players
    {
        none = 0,
        player1 = 1,
        player2 = 2,
    }

}
