/*
 * Drives a reward panel: it sets the icon, passes a season to a progress display, and toggles the
 * claim and generating buttons, skipping any unassigned reference. Linking a soccer season clears
 * the generating state and hides the whole panel once no completion reward is left to claim.
 */
using Assets.Scripts.Screens.CampaignScreen;

namespace Assets.Scripts.Graphic.Rewards
{
    using UnityEngine;
    using UnityEngine.UI;
    using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
    using global::DorlaVia.View;
    using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;

    public class UnlockableRewardView : SingleButtonViewBehaviour
    {
        public Image RewardIcon;
        public CampaignProgressDisplay UnlockStateDisplay;

        [Header("Button")]
        public GameObject ClaimButtonGO;
        public GameObject GeneratingButtonGO;

        public void SetIcon(Sprite rewardSprite)
        {
            if (RewardIcon != null)
                RewardIcon.sprite = rewardSprite;
        }

        public void LinkToSeason(ASeason season)
        {
            // With no progress display assigned, linking does nothing at all, including the soccer
            // checks below.
            if (UnlockStateDisplay != null)
            {
                UnlockStateDisplay.SetProgressDisplay(season);

                if (season is SoccerSeason)
                {
                    SoccerSeason sSeason = season as SoccerSeason;

                    SetGenerating(false);

                    // The panel is hidden when there is no rewards array or the claimed index has
                    // reached its length, e.g. LastRewardClaimed 3 with 3 rewards.
                    if (sSeason.CompletionRewards == null || sSeason.LastRewardClaimed >= sSeason.CompletionRewards.Length)
                        gameObject.SetActive(false);
                }
            }
        }

        public void SetClaimable(bool claimable)
        {
            if (ClaimButtonGO != null)
                ClaimButtonGO.SetActive(claimable);
        }

        public void SetGenerating(bool generating)
        {
            if (GeneratingButtonGO != null)
                GeneratingButtonGO.SetActive(generating);
        }
    }
}
