/*
 * Declares an interface exposing season and match identifiers, and an enum naming kinds of
 * campaign progress updates.
 */
namespace Assets.ExternalAssets.DorlaVia.CampaignSystem
{
    public interface ICampaignLevelSettings
    {
        string SeasonID { get; }
        string MatchID { get; }
    }

    public enum UpdateEvent
    {
        Explicit,

        MatchStarCount,
        CampStarCount,

        MatchUnlock,
        CampUnlock,

        CampCompleted,
        RewardUnlocked
    }
}
