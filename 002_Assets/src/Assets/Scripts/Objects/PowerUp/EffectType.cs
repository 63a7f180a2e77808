/*
 * Power-up effects with explicit values 0 to 7; None is 0 and Freeze is 1.
 */
namespace Assets.Scripts.Objects.PowerUp
{
    public enum EffectType
    {
        None = 0,
        Freeze = 1,

        SpeedUp = 2,
        SpeedDown = 3,

        KickUp = 4,
        KickOff = 5,

        JumpOff = 6,
        JumpUp = 7,
    }
}
