/*
 * Ability effect kinds, from stat changes to healing, revival and poison.
 */
namespace Assets.Scripts.Objects.SpecialAbility.Actions
{
    public enum AbilityEffectType
    {
        StatIncrease,
        StatDecrease,
        Resistance,
        Heal,
        Revive,
        ResistanceGoal,
        Poison
    }
}
