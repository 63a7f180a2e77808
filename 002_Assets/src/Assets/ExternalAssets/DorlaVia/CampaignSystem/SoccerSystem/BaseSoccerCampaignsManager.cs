/*
 * Soccer campaigns manager that turns a season ID and a match ID into a running match.
 * StartCurrentMatch checks that the current match is unlocked. StartMatch then looks up level
 * settings through the virtual GetCampaignLevelSettings. The settings overload records the match
 * as last played, logs the team cards and switches to the level screen. The base Start logic runs
 * only when InitializeLinks is called.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using UnityEngine;
using DorlaVia.Server.Playfab;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Core.View.Screen;
using DorlaVia.Utils;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem {
    [System.Serializable]
    public class BaseSoccerCampaignsManager : ACampaignsManager {

        public BaseSoccerCampaignsManager() : base() {

        }

        public SoccerSeason GetSoccerSeason(string seasonID) {
            return (SoccerSeason) GetSeason(seasonID);
        }
        public SoccerMatch GetSoccerSeasonMatch(string seasonID, string matchID) {
            return (SoccerMatch) GetSeasonMatch(seasonID, matchID);
        }

        /// <summary>
        /// Fails when there is no current match, when either ID is empty, or when the match is
        /// locked.
        /// </summary>
        public bool StartCurrentMatch() {
            string currSeasonID, currMatchID;
            if (GetCurrentMatch(out currSeasonID, out currMatchID)
                && !string.IsNullOrEmpty(currSeasonID) && !string.IsNullOrEmpty(currMatchID)) {
                if (GetSeason(currSeasonID).GetSeasonMatch(currMatchID).IsLocked) {
                    return false;
                }

                return StartMatch(currSeasonID, currMatchID);
            }
            return false;
        }

        /// <summary>
        /// Returns null here, so StartMatch by IDs fails with a warning unless a subclass supplies
        /// settings.
        /// </summary>
        public virtual ICampaignLevelSettings GetCampaignLevelSettings(string seasonID, string matchID) {
            return null;
        }

        public override bool StartMatch(string seasonID, string matchID) {
            ICampaignLevelSettings lvlSettings = GetCampaignLevelSettings(seasonID, matchID);
            if (lvlSettings == null) {
                Debug.LogWarningFormat("Unable to get Level settings for {0} {1}", seasonID, matchID);
                return false;
            }
            return StartMatch(lvlSettings);
        }

        public bool StartMatch(ICampaignLevelSettings lvlSettings) {
            if (lvlSettings == null) {
                return false;
            }

            // The as cast hands null to PlayfabManager when the settings are some other
            // ICampaignLevelSettings type.
            Singleton<PlayfabManager>.Instance.OnMatchStarting(lvlSettings as CampaignLevelSettings);

            // The last campaign and match are persisted before the screen changes.
            GlobalData.CampaignGlobalData.LastCampID = lvlSettings.SeasonID;
            GlobalData.CampaignGlobalData.LastCampMatchID = lvlSettings.MatchID;
            GlobalData.CampaignGlobalDS.Save();

            // Logs only the filled team slots 0 to 3; CardID.None is skipped.
            for (int i = 0; i < 4; i++) {
                CardID playerTeamCardID = GlobalData.CampaignGlobalDS.Data.GetPlayerTeamCardID(i);
                //FIREBASE
                if (playerTeamCardID != CardID.None)
                    FirebaseManager.LogPlayerUsedCards(CardIDUtils.ToStringID(playerTeamCardID));
            }

            OnMatchStarted.Dispatch();

            ScreenMgr.ChangeScreen(ScreenIDs.LEVEL_SCREEN, lvlSettings);            
            return true;
        }

        /// <summary>
        /// Left empty so Unity's Start call skips the base setup; InitializeLinks runs it on demand
        /// instead.
        /// </summary>
        protected override void Start() {
            //Dont do anything
        }

        public virtual void InitializeLinks() {
            base.Start();
        }
    }
}
