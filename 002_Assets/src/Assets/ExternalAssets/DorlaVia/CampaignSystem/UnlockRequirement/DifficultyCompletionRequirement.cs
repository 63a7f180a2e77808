/*
 * Makes one difficulty of a soccer season depend on the stars earned at the difficulty just below
 * it, while difficulty 0 is always unlocked. Linking finds the season through
 * SoccerCampaignsManager.Instance rather than the manager passed in, listens to the season's
 * change signal and to selected-difficulty changes, and evaluates at once. Each evaluation raises
 * both UnlockEvent and ProgressEvent, even when nothing changed. Unlinking removes both listeners
 * and clears the season reference.
 */
using System;
using UnityEngine;

using SoccerCampaignsManager = Assets.Scripts.SoccerMatchManager.SoccerCampaignsManager;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement
{
    public class DifficultyCompletionRequirement : IUnlockRquirement
    {
        public bool Enabled;

        #region Parameters
        public SeasonPresetID SeasonID;
        /// <summary>
        /// Counted at the difficulty one below the current one.
        /// </summary>
        public int StarsToUnlock = 15;
        #endregion

        #region References
        SoccerSeason _seasonReference;
        #endregion

        public bool IsEnabled { get { return Enabled; } }

        #region Properties
        public bool Unlocked { get; private set; }
        public float Progress { get; private set; }
        #endregion

        #region Events
        public Action OnUnlockEvent { get { return UnlockEvent; } set { UnlockEvent = value; } }

        event Action UnlockEvent;
        #endregion

        #region Events
        public Action OnProgressEvent { get { return ProgressEvent; } set { ProgressEvent = value; } }

        event Action ProgressEvent;
        #endregion

        #region API

        public void LinkToSourceObject(ACampaignsManager aCampaignsManager)
        {
            if (!IsEnabled)
            {
                return;
            }

            if (SeasonID != null && !string.IsNullOrEmpty(SeasonID.Value))
            {
                _seasonReference = SoccerCampaignsManager.Instance.GetSoccerSeason(SeasonID.Value);

                if (_seasonReference == null)
                {
                    Debug.LogErrorFormat("Unable to get season for SeasonCompleteLowerDifficultyRequirement (campaignID:{0})", SeasonID.Value);
                }
                else
                {
                    _seasonReference.ChangeSignal.AddListener(OnCampaignChange);

                    // check the initial state
                    OnCampaignChange(_seasonReference, CampaignChangeType.Explicit);
                }
            }

            // This listener is added even when the season lookup failed, and in that case its
            // handler does nothing because the reference is null.
            if (SoccerCampaignsManager.Instance != null)
            {
                SoccerCampaignsManager.Instance.OnSelectedDifficultyChanged.AddListener(OnSelectedDifficultyChanged);
            }
        }

        /// <summary>
        /// The difficulty argument is ignored, because the evaluation reads CurrentDifficulty from
        /// the manager.
        /// </summary>
        private void OnSelectedDifficultyChanged(int difficulty)
        {
            if (_seasonReference != null)
            {
                OnCampaignChange(_seasonReference, CampaignChangeType.Explicit);
            }
        }

        void OnCampaignChange(ASeason season, CampaignChangeType changeType)
        {
            // Other change types leave the state untouched.
            if (changeType == CampaignChangeType.Stars || changeType == CampaignChangeType.Explicit)
            {
                // Difficulty 0 has no lower difficulty, so it counts as fully unlocked.
                if (SoccerCampaignsManager.Instance.CurrentDifficulty == 0)
                {
                    Unlocked = true;
                    Progress = 1;

                    if (UnlockEvent != null)
                    {
                        UnlockEvent();
                    }

                    if (ProgressEvent != null)
                    {
                        ProgressEvent();
                    }
                    return;
                }

                // For example, at CurrentDifficulty 2 with 12 stars at difficulty 1 and
                // StarsToUnlock 15, Unlocked is false and Progress is 0.8. With 18 stars, Progress
                // is clamped to 1.
                int stars = _seasonReference.GetNumberOfUnlockedStarsAtDifficulty(SoccerCampaignsManager.Instance.CurrentDifficulty - 1);
                Unlocked = stars >= StarsToUnlock;
                Progress = Mathf.Clamp01((float)stars / StarsToUnlock);

                // Raised on every evaluation, not only when Unlocked flips.
                if (UnlockEvent != null)
                {
                    UnlockEvent();
                }

                if (ProgressEvent != null)
                {
                    ProgressEvent();
                }
            }
        }

        public void UnlinkFromSourceObject()
        {
            if (_seasonReference != null)
            {
                _seasonReference.ChangeSignal.RemoveListener(OnCampaignChange);
                _seasonReference = null;
            }
            if (SoccerCampaignsManager.Instance != null)
            {
                SoccerCampaignsManager.Instance.OnSelectedDifficultyChanged.RemoveListener(OnSelectedDifficultyChanged);
            }
        }
        #endregion
    }
}
