/*
 * Who controls a player: Channel1, Channel2 or AI, with Undefined as 0.
 */
namespace Assets.Scripts.Screens.LevelScreen
{
    public enum PlayerControlType
    {
        Undefined, Channel1, Channel2, AI
    }
}
