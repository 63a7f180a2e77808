/*
 * Leveling modes for a special ability; None is 0, the default.
 */
namespace Assets.Scripts.Objects.SpecialAbility
{
    public enum SpecialAbilityLevelingType
    {
        None,
        Value,
        Limit
    }
}
