/*
 * Drives the season chest button on the campaign screen. Assigning Season moves the change
 * listener to the new season and refreshes at once. Enabling wires the reward click and difficulty
 * changes. OnRewardsDataChange hides the button once every completion reward is claimed. Otherwise
 * it shows the next chest's closed icon, its claimable state and an early-game hint. A click asks
 * the server for the next chest and switches the view to its generating state until a later
 * refresh.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.Rewards;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Screens.CampaignScreen
{
    public class BriefcaseRewardController : MonoBehaviour
    {
        public UnlockableRewardView RewardView;

        public GameObject GetStarsHint;

        private ASeason _season;

        void OnEnable()
        {
            if (RewardView != null)
            {
                RewardView.OnClickEvent += OnRewardClicked;
            }

            if (SoccerCampaignsManager.Instance != null)
            {
                SoccerCampaignsManager.Instance.OnSelectedDifficultyChanged.AddListener(OnSelectedDifficultyChanged);
            }
        }

        void OnDisable()
        {
            if (RewardView != null)
            {
                RewardView.OnClickEvent -= OnRewardClicked;
            }

            if (SoccerCampaignsManager.Instance != null)
            {
                SoccerCampaignsManager.Instance.OnSelectedDifficultyChanged.RemoveListener(OnSelectedDifficultyChanged);
            }
        }

        public ASeason Season
        {
            get { return _season; }
            set
            {
                // The old season's listener is removed first, so only one season drives this view.
                // Setting null just detaches.
                if (_season != null)
                {
                    _season.GlobalChangeSignal.RemoveListener(OnCampaignDataChange);
                    _season = null;
                }

                if (value != null)
                {
                    _season = value;
                    _season.GlobalChangeSignal.AddListener(OnCampaignDataChange);
                    OnRewardsDataChange(_season);

                    if (RewardView != null)
                    {
                        RewardView.LinkToSeason(value);
                    }
                }
            }
        }

        private void OnRewardClicked()
        {
            var seasonSoccer = _season as SoccerSeason;
            if (seasonSoccer == null)
            {
                return;
            }

            if (seasonSoccer.HasClaimableReward())
            {
                // The claim is sent with the season's index, the next reward number
                // (LastRewardClaimed + 1) and the current difficulty.
                int seasonIndex = SoccerCampaignsManager.Instance.GetSeasonIndex(seasonSoccer.UniqueID.Value);

                PlayfabManager.Instance.ClaimCampaignChest(seasonIndex, seasonSoccer.LastRewardClaimed + 1, GlobalData.CampaignGlobalData.CurrentDifficulty);

                if (RewardView != null)
                {
                    // The view stops accepting claims and shows generating until a data change
                    // refreshes it and turns GeneratingButtonGO off again.
                    RewardView.SetClaimable(false);
                    RewardView.SetGenerating(true);
                }
            }
        }

        private void OnSelectedDifficultyChanged(int obj)
        {
            // Refreshes the current season. A null Season is ignored by the type test.
            OnRewardsDataChange(Season);
        }

        private void OnCampaignDataChange(ASeason season, CampaignGlobalChangeType changeType)
        {
            // Only star, unlock, claim and undefined changes affect the chest, and other change
            // types are ignored.
            if (changeType == CampaignGlobalChangeType.SeasonStars || changeType == CampaignGlobalChangeType.RewardUnlocked
                || changeType == CampaignGlobalChangeType.RewardClaimed || changeType == CampaignGlobalChangeType.Undefined)
            {
                OnRewardsDataChange(season);
            }
        }

        private void OnRewardsDataChange(ASeason season)
        {
            if (!(season is SoccerSeason))
            {
                return;
            }

            var seasonSoccer = season as SoccerSeason;
            // LastRewardClaimed is also the index of the next chest. For example, with 3 rewards a
            // value of 3 hides the button, while 1 shows CompletionRewards[1].
            if (seasonSoccer.LastRewardClaimed >= seasonSoccer.CompletionRewards.Length)
            {
                if(RewardView != null)
                {
                    RewardView.gameObject.SetActive(false);
                }
                return;
            }

            if (RewardView != null)
            {
                RewardView.gameObject.SetActive(true);
                RewardView.GeneratingButtonGO.SetActive(false);
                var chest = SoccerCurrency.SoccerInstance.GetChest(seasonSoccer.CompletionRewards[seasonSoccer.LastRewardClaimed]);
                RewardView.SetIcon(chest.ChestClosedIcon);
                RewardView.SetClaimable(seasonSoccer.HasClaimableReward());
                if(GetStarsHint != null)
                {
                    // The hint appears only while the season is unfinished and the app has been
                    // opened fewer than 20 times.
                    if(!seasonSoccer.IsCompleted && GlobalData.ApplicationData.AppOpenCount < 20 && seasonSoccer.LastRewardClaimed < seasonSoccer.CompletionRewards.Length)
                    {
                        var trans = GetStarsHint.transform.parent;
                        if (trans != null)
                        {
                            // The hint's parent is moved onto the reward button so the hint points
                            // at it.
                            trans.position = RewardView.transform.position;
                        }
                        GetStarsHint.SetActive(true);
                        GetStarsHint.GetComponent<Animator>().SetBool("Created", true);
                    }
                    else if (GetStarsHint.activeInHierarchy)
                    {                        
                        // A hint that is already visible is animated out. A hidden one is just
                        // deactivated.
                        GetStarsHint.GetComponent<Animator>().SetBool("Created", false);
                        GetStarsHint.GetComponent<Animator>().SetTrigger("Destroy");
                    }
                    else
                    {
                        GetStarsHint.SetActive(false);
                    }
                }
            }
        }
    }
}
