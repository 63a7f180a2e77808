/*
 * Player slot with explicit values: None 0, Player1 1, Player2 2.
 */
namespace Assets.Scripts.Objects.Player
{
    public enum PlayerIndex
    {
        None = 0,
        Player1 = 1,
        Player2 = 2,
    }
}
