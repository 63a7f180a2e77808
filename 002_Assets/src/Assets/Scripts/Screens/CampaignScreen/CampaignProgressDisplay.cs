/*
 * Shows a season's star progress as "unlocked/required" text, counting unlocked stars at the
 * current difficulty against the star requirement for the reward after the last one claimed.
 * SetProgressDisplay detaches from any previously linked season, subscribes to the new season's
 * progress event and global change signal, then redraws once. Either signal later redraws the
 * text. Passing null leaves nothing linked and the text unchanged.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using TMPro;

namespace Assets.Scripts.Screens.CampaignScreen
{
    public class CampaignProgressDisplay : MonoBehaviour
    {
        [Space(5)] public TextMeshProUGUI StarsText;
		public int StarsPerLevel = 3;
        private ASeason _season;

        private void Start()
        {
        }

		private void Update()
		{
		}
		
        public void SetProgressDisplay(ASeason season)
        {
            // Unlinking first removes the old season's handlers; skipping it would leave the old
            // season calling back into this display.
            Unlink();
            Link(season);
            UpdateView();
        }

        private void OnCampaignGlobalChange(ASeason season, CampaignGlobalChangeType changeType)
        {
            // The signal can carry other seasons, so only changes to the linked one redraw.
            if (season == _season)
            {
                UpdateView();
            }
        }

        private void OnProgressChange()
        {
            UpdateView();

        }

        private void Link(ASeason season)
        {
            if (season == null)
            {
                return;
            }

            _season = season;
            _season.CompletionSeasonRequirement.OnProgressEvent += OnProgressChange;
            _season.GlobalChangeSignal.AddListener(OnCampaignGlobalChange);
        }

        private void Unlink()
        {
            if (_season != null)
            {
                _season.CompletionSeasonRequirement.OnProgressEvent -= OnProgressChange;
                _season.GlobalChangeSignal.RemoveListener(OnCampaignGlobalChange);
                _season = null;
            }
        }

        private void UpdateView()
        {
            if (_season == null)
            {
                return;
            }
            
            // The cast assumes the linked season is a SoccerSeason, whose LastRewardClaimed picks
            // the denominator.
            var soccerSeason = (SoccerSeason)_season;
            
            if (StarsText != null)
            {
                // For example, 5 unlocked stars against a requirement of 9 shows "5/9".
                StarsText.text = $"{_season.GetNumberOfUnlockedStarsAtDifficulty(SoccerCampaignsManager.Instance.CurrentDifficulty).ToString()}/{SoccerCampaignsManager.Instance.GetRewardStarReq(soccerSeason.LastRewardClaimed,SoccerCampaignsManager.Instance.CurrentDifficulty).ToString()}";
            }
        }
    }
}
