/*
 * Leaderboard kinds with explicit values 0 to 8; none is 0, the default.
 */
namespace Assets.Scripts.Playfab
{
    public enum LeaderboardType
    {
        none = 0,
        Global = 1,
        YourPos = 2,
        Country = 3,

        TournamentDaily = 4,
        TournamentWeekly = 5,
        TournamentMonthly = 6,

        CampaignStars = 7,

        LiveOpsEvent = 8
    }
}
