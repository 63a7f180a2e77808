/*
 * Effect kinds an ability can produce; None is 0, the default value.
 */
namespace Assets.Scripts.Objects.Ability
{
    public enum AbilityEffectsTypes
    {
        None,
        Damage,
        ApplyForce,
        Stun,
        FlyAway,
        Spawn,
        Shrink,
        DamageBig,
        DamageOverTime,
        DamageSmall,
        DamageNull
    }
}
