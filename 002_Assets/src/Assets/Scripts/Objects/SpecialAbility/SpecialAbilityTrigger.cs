/*
 * Trigger events for a special ability; None is 0, the default.
 */
namespace Assets.Scripts.Objects.SpecialAbility
{
    public enum SpecialAbilityTrigger
    {
        None,
        Active,
        OnDie,
        OnTakeDamage,
        OnStartAttack,
        OnEndAttack
    }
}
