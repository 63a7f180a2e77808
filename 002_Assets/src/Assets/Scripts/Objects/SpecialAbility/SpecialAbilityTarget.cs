/*
 * Targets a special ability can affect; None is 0, the default.
 */
namespace Assets.Scripts.Objects.SpecialAbility
{
    public enum SpecialAbilityTarget
    {
        None = 0,
        Self,
        OwnTeam,
        ActiveOpponent,
        OpponentTeam,
        ActiveTeammate,
    }
}
