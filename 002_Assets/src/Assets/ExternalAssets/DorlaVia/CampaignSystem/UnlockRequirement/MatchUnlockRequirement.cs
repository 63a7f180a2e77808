/*
 * Unlocks once one given match in a season has at least StarsToUnlock stars at the current
 * difficulty. Linking finds the season through the manager passed in and then the match,
 * subscribes to the match's change signal and to selected-difficulty changes, and evaluates at
 * once. CheckRequirements and difficulty changes evaluate again from the stored match. Each Stars
 * or Explicit evaluation raises both UnlockEvent and ProgressEvent, whether or not the state
 * changed. Unlinking removes both listeners and clears the match reference.
 */
using System;

using UnityEngine;

using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using DorlaVia.Utils;
using Assets.Scripts.SoccerMatchManager;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement
{
    [Serializable]
    public class MatchUnlockRequirement : IUnlockRquirement
    {
        public bool Enabled;

        #region Properties
        public bool Unlocked { get; private set; }
        public float Progress { get; private set; }
        public int CurrentStarsCount { get; private set; }
        #endregion

        #region Parameters
        public SeasonPresetID SeasonID;
        public CampaignMatchPresetID MatchID;
        /// <summary>
        /// With the default of 1, any star on the match unlocks it.
        /// </summary>
        public int StarsToUnlock = 1;
        #endregion

        #region References
        ASeasonMatch _matchReference;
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

            // Both IDs must be non-empty. A season that is not found is skipped without a log.
            if (SeasonID != null && MatchID != null && !string.IsNullOrEmpty(SeasonID.Value) && !string.IsNullOrEmpty(MatchID.Value))
            {
                var seasonReference = aCampaignsManager.GetSeason(SeasonID.Value);
                if (seasonReference != null)
                {
                    _matchReference = seasonReference.GetSeasonMatch(MatchID.Value);

                    // When the match is missing, the method returns before the difficulty listener
                    // is added.
                    if (_matchReference == null)
                    {
                        Debug.LogErrorFormat("Unable to get campaignMatch for MatchUnlockRequirement (campaignID:{0} matchID:{1})",
                            SeasonID.Value, MatchID.Value);
                        return;
                    }

                    _matchReference.ChangeSignal.AddListener(OnMatchChange);

                    // set the initial state
                    OnMatchChange(_matchReference, CampaignMatchChangeType.Explicit);
                }
            }
            else
            {
                Debug.LogErrorFormat("Wrong campaign and/or match ID set for MatchUnlockRequirement (campaignID:{0} matchID:{1})", SeasonID.Value, MatchID.Value);
            }

            // Reached when the season lookup failed or the IDs were empty. The listener is still
            // added, and each later difficulty change then logs the missing-match error through
            // CheckRequirements.
            if (SoccerCampaignsManager.Instance != null)
            {
                SoccerCampaignsManager.Instance.OnSelectedDifficultyChanged.AddListener(OnSelectedDifficultyChanged);
            }
        }

        /// <summary>
        /// The difficulty argument is ignored, because the evaluation reads the match's stars at
        /// the current difficulty.
        /// </summary>
        private void OnSelectedDifficultyChanged(int difficulty)
        {
            CheckRequirements();
        }

        public void UnlinkFromSourceObject()
        {
            if (_matchReference != null)
            {
                _matchReference.ChangeSignal.RemoveListener(OnMatchChange);
                _matchReference = null;
            }
            if (SoccerCampaignsManager.Instance != null)
            {
                SoccerCampaignsManager.Instance.OnSelectedDifficultyChanged.RemoveListener(OnSelectedDifficultyChanged);
            }
        }

        /// <summary>
        /// Depends on a previous successful LinkToSourceObject to set the match reference.
        /// </summary>
        public void CheckRequirements()
        {
            if (!IsEnabled)
            {
                return;
            }

            if (_matchReference == null)
            {
                Debug.LogErrorFormat("Unable to get campaignMatch for MatchUnlockRequirement (campaignID:{0} matchID:{1})",
                    SeasonID.Value, MatchID.Value);
                return;
            }

            // set the initial state
            OnMatchChange(_matchReference, CampaignMatchChangeType.Explicit);
        }

        public bool IsEnabled { get { return Enabled; } }

        #endregion

        #region Control Methods

        void OnMatchChange(ASeasonMatch seasonMatch, CampaignMatchChangeType changeType)
        {
            if (changeType == CampaignMatchChangeType.Stars || changeType == CampaignMatchChangeType.Explicit)
            {
                // For example, 2 stars against StarsToUnlock 3 gives Unlocked false and a ratio of
                // about 0.667.
                CurrentStarsCount = seasonMatch.GetNumberOfUnlockedStarsAtCurrentDifficulty();
                Unlocked = CurrentStarsCount >= StarsToUnlock;
                Progress = MathHelper.Saturate(CurrentStarsCount / (float)StarsToUnlock);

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

        #endregion
    }
}
