/*
 * Lock states with spaced rising values, from Locked 0 to Unlocked 50.
 */
namespace Assets.Scripts.Objects.Player
{
    public enum PlayerLockState
    {
        Locked = 0,
        Airplane = 10,
        PausedAirplane = 20,
        UnconfirmedUnlocked = 30,
        Unlocked = 50
    }
}
