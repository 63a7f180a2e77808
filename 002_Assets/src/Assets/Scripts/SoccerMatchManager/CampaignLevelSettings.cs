/*
 * Extends the general match setup with campaign data: level number, opponent name, star preset,
 * energy cost, opponent scale, and season and match IDs. GetSelectedPlayerLevel reads a card's
 * level from the inherited PlayerTeam. CampaignOpponent is a serializable record pairing a card ID
 * with a base level and a maximum count.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using UnityEngine;

namespace Assets.Scripts.SoccerMatchManager
{
    public class CampaignLevelSettings : LevelSettings, ICampaignLevelSettings
    {
        public int LevelNumber;
        public string OpponentName;
        public MatchStarsPreset MatchStarsPreset;
        public int UnlockedStars;
        public int EnergyCost = 5;
        public float OpponentScale;

        public string SeasonID { get; set; }
        public string MatchID { get; set; }

        /// <summary>
        /// Logs an error and returns -1 when PlayerTeam is null or the index is at or past its end.
        /// For example, a four-card team with index 4 yields -1.
        /// </summary>
        public int GetSelectedPlayerLevel(int playerIndex)
        {
            if (PlayerTeam == null || playerIndex >= PlayerTeam.Length)
            {
                Debug.LogError("Invalid player team");
                return -1;
            }

            var cardSetup = PlayerTeam[playerIndex];

            return cardSetup.Level;
        }
    }
}

[System.Serializable]
public class CampaignOpponent
{
    public Assets.Scripts.Objects.LeveledCards.Presets.CardID ID;
    public int BaseLevel;
    public int MaxCount;
}
