/*
 * Ability kinds with explicit values 0 to 4, None being 0.
 */
namespace Assets.Scripts.Objects.Ability
{
    public enum AbilityType
    {
        None = 0,
        Boot = 1,
        Farts = 2,
        Boxer = 3,
        ScorpionMagnet = 4,
    }
}
