/*
 * Unlocks once a season's total stars at the current difficulty, read from CampaignGlobalData,
 * reach StarsToUnlock. Linking finds the season through the manager passed in, subscribes to its
 * change signal and evaluates at once. UnlockEvent is raised only while Unlocked is true, and
 * ProgressEvent on every evaluation. Difficulty changes are not listened to here, so the result
 * stays until the season signals again or CheckRequirements runs.
 */
using System;
using UnityEngine;

using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using DorlaVia.Utils;
using static Assets.Scripts.Data.GlobalData;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement
{
    [Serializable]
    public class SeasonStarRequirement : IUnlockRquirement
    {
        public bool Enabled;

        #region Properties
        public bool Unlocked { get; private set; }
        public float Progress { get; private set; }
        public int CurrentStarsCount { get; private set; }
        #endregion

        #region Parameters
        public SeasonPresetID SeasonID;
        /// <summary>
        /// Total stars across the season's matches at the current difficulty.
        /// </summary>
        public int StarsToUnlock = 10;
        #endregion

        #region References
        ASeason _seasonReference;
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

            // An empty ID logs an error and leaves the requirement unlinked.
            if (!string.IsNullOrEmpty(SeasonID.Value))
            {
                _seasonReference = aCampaignsManager.GetSeason(SeasonID.Value);

                if (_seasonReference == null)
                {
                    Debug.LogErrorFormat("Unable to get season for SeasonStarRequirement (SeasonID:{0})", SeasonID.Value);
                    return;
                }

                _seasonReference.ChangeSignal.AddListener(OnSeasonChange);

                // set the initial state
                OnSeasonChange(_seasonReference, CampaignChangeType.Explicit);
            }
            else
            {
                Debug.LogErrorFormat("Wrong season ID set for SeasonStarRequirement (SeasonID:{0})", SeasonID.Value);
            }
        }

        public void UnlinkFromSourceObject()
        {
            if (_seasonReference != null)
            {
                _seasonReference.ChangeSignal.RemoveListener(OnSeasonChange);
                _seasonReference = null;
            }
        }

        public void CheckRequirements()
        {
            if (!IsEnabled)
            {
                return;
            }

            // Depends on a previous successful link to set the season reference, and logs an error
            // without it.
            if (!string.IsNullOrEmpty(SeasonID.Value))
            {
                if (_seasonReference == null)
                {
                    Debug.LogErrorFormat("Unable to get season for SeasonStarRequirement (SeasonID:{0})", SeasonID.Value);
                    return;
                }

                // set the initial state
                OnSeasonChange(_seasonReference, CampaignChangeType.Explicit);
            }
            else
            {
                Debug.LogErrorFormat("Wrong season ID set for SeasonStarRequirement (SeasonID:{0})", SeasonID.Value);
            }
        }

        public bool IsEnabled { get { return Enabled; } }
        #endregion

        #region Control Methods
        void OnSeasonChange(ASeason season, CampaignChangeType globalChangeType)
        {
            if (globalChangeType == CampaignChangeType.Stars || globalChangeType == CampaignChangeType.Explicit)
            {
                // The difficulty comes from GlobalData's CampaignGlobalData, not from
                // SoccerCampaignsManager. For example, 7 of 10 stars gives Unlocked false and a
                // ratio of 0.7.
                CurrentStarsCount = season.GetNumberOfUnlockedStarsAtDifficulty(CampaignGlobalData.CurrentDifficulty);
                Unlocked = CurrentStarsCount >= StarsToUnlock;
                Progress = MathHelper.Saturate(CurrentStarsCount / (float)StarsToUnlock);

                // Raised only while unlocked, so listeners never receive an unlock event for a
                // locked state.
                if (Unlocked)
                {
                    if (UnlockEvent != null)
                    {
                        UnlockEvent();
                    }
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
