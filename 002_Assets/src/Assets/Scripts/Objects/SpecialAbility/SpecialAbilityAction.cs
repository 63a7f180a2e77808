/*
 * Special ability identifiers. None is explicitly 0 and the rest follow implicitly, so inserting a
 * member renumbers every later one.
 */
namespace Assets.Scripts.Objects.SpecialAbility
{
    public enum SpecialAbilityAction
    {
        None = 0,

        Aim,
        BattleCry,
        Berseker,
        CallOfDuty,
        Critical,
        Curse,
        Defense,
        DefenseStand,
        Nightmare,

        FirstAid,
        AllHeal,
        Grow,
        Heal,
        HeavenGate,

        Charge,
        Kamikaze,
        Poison,
        Revive,
        Sacrfice,
        Weakness,
        Stun,

        /// <summary>
        /// Explosion is 22, since Aim 1 through Stun 21 come before it; CorrosiveSplash ends the
        /// list at 30.
        /// </summary>
        Explosion,

        Shoot,
        Antidote,
        SpeedDown,
        SpeedUp,
        GassCloud,
        Cleanse,

        Corrosive,
        CorrosiveSplash,
    }
}
