/*
 * Keeps a season tab's look in step with that season's progress and turns tab clicks into a
 * season-selected signal. OnEnable hooks up the tab button, looks up the season by UniqueID,
 * subscribes to its change signal and sets the tab state. OnDisable reverses these steps and
 * clears the season, so the next enable fetches it again. If no season is found, the view object
 * is hidden. Selection and x position calls are passed through to the view.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.Scripts.Data;
using Assets.Scripts.Screens.CampaignScreen.Display;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

namespace Assets.Scripts.Screens.CampaignScreen
{
    public class SeasonTabController : MonoBehaviour
    {
        public SeasonPresetID UniqueID;
        public SeasonTabView View;

        private ASeason _season;

        void OnEnable()
        {
            if (View != null)
            {
                var btn = View.Button;
                if (btn != null)
                {
                    btn.onClick.AddListener(OnBtnClicked);
                }
            }

            // The lookup runs only while unbound, so the change listener is added once per enable.
            if (_season == null)
            {
                _season = SoccerCampaignsManager.Instance.GetSeason(UniqueID.Value);
                if (_season != null)
                {
                    _season.GlobalChangeSignal.AddListener(OnCampaignDataChange);
                }
            }

            // With no season this call does nothing, and the tab is hidden instead.
            UpdateState();

            if(_season == null)
            {
                if (View != null)
                    View.gameObject.SetActive(false);
            }
        }

        void OnDisable()
        {
            if (View != null)
            {
                var btn = View.Button;
                if (btn != null)
                {
                    btn.onClick.RemoveListener(OnBtnClicked);
                }
            }

            if (_season != null)
            {
                _season.GlobalChangeSignal.RemoveListener(OnCampaignDataChange);
                // Clearing the reference makes the next OnEnable look the season up and subscribe
                // again.
                _season = null;
            }
        }

        public void SetSelected(bool selected)
        {
            if (View != null)
            {
                View.SetSelected(selected);
            }
        }

        /// <summary>
        /// Returns 0 when no view is assigned.
        /// </summary>
        public float GetViewLocalX()
        {
            if (View != null)
            {
                return View.GetLocalX();
            }
            return 0;
        }

        private void OnBtnClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            SoccerCampaignsManager.Instance.SignalOnSeasonSelected.Dispatch(UniqueID.Value);
        }

        /// <summary>
        /// Only unlock and completion changes can alter the tab state; other change types are
        /// ignored.
        /// </summary>
        private void OnCampaignDataChange(ASeason campaignSetup, CampaignGlobalChangeType changeType)
        {
            if (changeType == CampaignGlobalChangeType.CampaignUnlock || changeType == CampaignGlobalChangeType.CampaignCompleted)
            {
                UpdateState();
            }
        }

        /// <summary>
        /// Completion is checked before unlock, so a season that reports both shows Completed; a
        /// season that reports neither shows Locked.
        /// </summary>
        private void UpdateState()
        {
            if (View != null && _season != null)
            {
                if (_season.IsCompleted)
                {
                    View.SetState(SeasonTabView.State.Completed);
                }
                else if (_season.IsUnlocked)
                {
                    View.SetState(SeasonTabView.State.Unlocked);
                }
                else
                {
                    View.SetState(SeasonTabView.State.Locked);
                }
            }
        }
    }
}
