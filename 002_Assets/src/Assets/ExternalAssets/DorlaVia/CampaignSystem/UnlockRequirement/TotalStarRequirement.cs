/*
 * Tracks whether the campaign's total star count, read from the campaigns manager, has reached a
 * threshold. LinkToSourceObject stores the manager, subscribes to its data change event and runs
 * one check right away to set the starting state. UnlinkFromSourceObject removes that
 * subscription. Each check refreshes CurrentStarsCount, Unlocked and Progress, then raises the
 * events.
 */
using System;

using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using DorlaVia.Utils;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement
{
    /// <summary>
    /// Unlocks once the stars of the whole campaign, as counted by the campaigns manager, reach
    /// StarsToUnlock. It follows the manager's TotalStars change.
    /// </summary>
    [Serializable]
    public class TotalStarRequirement : IUnlockRquirement
    {
        public bool Enabled;

        #region Properties
        public bool Unlocked { get; private set; }
        public float Progress { get; private set; }
        public int CurrentStarsCount { get; private set; }
        #endregion

        #region Parameters
        public int StarsToUnlock = 10;
        #endregion

        #region References
        ACampaignsManager _managerReference;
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
            // A disabled requirement never subscribes, so Unlocked stays false and Progress stays
            // 0.
            if (!IsEnabled)
            {
                return;
            }

            _managerReference = aCampaignsManager;
            _managerReference.OnDataChangeEvent += OnDataChange;

            // set the initial state
            OnDataChange(CampaignGlobalChangeType.Explicit);
        }

        public void UnlinkFromSourceObject()
        {
            if (_managerReference != null)
            {
                _managerReference.OnDataChangeEvent -= OnDataChange;
                _managerReference = null;
            }
        }

        public bool IsEnabled { get { return Enabled; } }
        #endregion

        #region Control Methods
        void OnDataChange(CampaignGlobalChangeType changeType)
        {
            // Any other change type, such as SeasonStars, leaves the state as it is.
            if (changeType == CampaignGlobalChangeType.TotalStars || changeType == CampaignGlobalChangeType.Explicit)
            {
                CurrentStarsCount = _managerReference.GetTotalStarsUnlocked();
                // Unlocked is recomputed on each check, so it goes back to false if the manager's
                // count drops below the threshold.
                Unlocked = CurrentStarsCount >= StarsToUnlock;
                // For example, 7 stars of 10 give a ratio of 0.7 before Saturate is applied.
                Progress = MathHelper.Saturate(CurrentStarsCount / (float)StarsToUnlock);

                // As with the season star requirement, UnlockEvent fires on every check while
                // unlocked and never while locked.
                if (Unlocked)
                {
                    if (UnlockEvent != null)
                    {
                        UnlockEvent();
                    }
                }

                // Unlike UnlockEvent, ProgressEvent fires on every handled check, locked or not.
                if (ProgressEvent != null)
                {
                    ProgressEvent();
                }
            }
        }
        #endregion
    }
}
