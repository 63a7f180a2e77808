/*
 * Fills the current-season panel for a scroller page: a 1-based number, the cup icon, star
 * progress, the reset count as stars, and a check mark when a later season is already unlocked.
 * The page index is used as the season index in SoccerCampaignsManager, which relies on the
 * scroller pages being in the manager's season order.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.Graphic.Player;
using Assets.Scripts.SoccerMatchManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.CampaignScreen {

    public class CurrentCampaignDisplay : MonoBehaviour {

        public TextMeshProUGUI CampaignNumText;

        public CampaignProgressDisplay StarsDisplay;

        public StarsController ResetsDisplay;

        public Image CupImage;
        public Image OkImage;

        private ASeason season;

        public void SetupCampaignDisplay(int scrollerPage) {
            if (CampaignNumText != null) {
                // Page 0 shows "1".
                CampaignNumText.text = (scrollerPage+1).ToString();
            }
            if (SoccerCampaignsManager.Instance) {
                season = SoccerCampaignsManager.Instance.GetSeason(scrollerPage);
            }

            if (CupImage != null) {
                CupImage.sprite = season.SeasonIcon;
            }
            if (StarsDisplay != null) {
                StarsDisplay.SetProgressDisplay(season);
            }
            if (OkImage != null) {
                // For example, with the last unlocked season at index 3, page 2 shows the check
                // mark and page 3 does not.
                OkImage.gameObject.SetActive(SoccerCampaignsManager.Instance.GetSeasonIndex(SoccerCampaignsManager.Instance.GetLastUnlockedSeasonID()) > scrollerPage);
            }

            // The season must be a SoccerSeason here, or the cast throws InvalidCastException.
            if (ResetsDisplay != null)
                ResetsDisplay.SetVisibleStars(((SoccerSeason)season).ResetCount);
        }
    }
}
