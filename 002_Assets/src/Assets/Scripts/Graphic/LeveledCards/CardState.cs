/*
 * Card display states: active, non-active, in team, or locked.
 */
namespace Assets.Scripts.Graphic.LeveledCards
{
    public enum CardState
    {
        Active,
        NonActive,
        InTeam,
        Locked
    }
}
