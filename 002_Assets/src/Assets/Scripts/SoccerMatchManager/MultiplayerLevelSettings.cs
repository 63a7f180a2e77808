/*
 * Level settings for a multiplayer match that carry the season and match IDs needed by the
 * campaign settings interface, and report the level of one player team member.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using UnityEngine;

namespace Assets.Scripts.SoccerMatchManager
{
    public class MultiplayerLevelSettings : LevelSettings, ICampaignLevelSettings
    {
        public MultiplayerLevelSettings() : base()
        {

        }

        public string SeasonID { get; set; }

        public string MatchID { get; set; }

        public int GetSelectedPlayerLevel(int playerIndex)
        {
            // Logs an error and returns -1 when no team is set or the index is past the end of the
            // team.
            if (PlayerTeam == null || playerIndex >= PlayerTeam.Length)
            {
                Debug.LogError("Invalid player team");
                return -1;
            }

            return PlayerTeam[playerIndex].Level;
        }
    }
}
