using Assets.Scripts.Data;
using TMPro;

namespace Assets.Scripts.Screens.TournamentScreen
{
    /// <summary>
    /// Tournament screen. Its entry display follows the tournament matches played today, which the
    /// server sends back after each match.
    /// </summary>
    public class TournamentScreenController : PuppetBaseScreenController
    {
        public TextMeshProUGUI DailyMatchesText;

        public void UpdateEntryFeeDisplay()
        {
            DailyMatchesText.text = GlobalData.CampaignGlobalData.DailyTournamentMatchesPlayed.ToString();
        }
    }
}
