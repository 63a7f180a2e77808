/*
 * An unlock condition met once the player's crown count from PlayfabManager reaches
 * CrownsToUnlock. LinkToSourceObject subscribes to the manager's crowns-changed signal and
 * evaluates once at that point. Each evaluation updates CurrentCrownsCount, Unlocked and Progress,
 * raises the requirement-changed event only when Unlocked flips, and raises the progress event
 * every time. A disabled requirement does nothing on link or check, but unlinking runs regardless.
 */
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using System;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement
{
    [Serializable]
    public class CrownsRequirement : IUnlockRquirement
    {
        public bool Enabled;
        #region Properties   
        public bool Unlocked { get; private set; }
        public float Progress { get; private set; }
        public int CurrentCrownsCount { get; private set; }
        #endregion

        #region Parameters

        public int CrownsToUnlock;

        #endregion

        #region Events
        /// <summary>
        /// Reading or assigning this property replaces the whole delegate, so += through it reads,
        /// combines and writes back.
        /// </summary>
        public Action OnReqChangedEvent { get { return ReqChangedEvent; } set { ReqChangedEvent = value; } }

        event Action ReqChangedEvent;
        #endregion

        #region Events
        public Action OnProgressEvent { get { return ProgressEvent; } set { ProgressEvent = value; } }

        event Action ProgressEvent;
        #endregion

        #region API
        public void LinkToSourceObject(ACampaignsManager unusedParameter)
        {
            if (!IsEnabled)
            {
                return;
            }

            if (PlayfabManager.Instance != null)
            {
                PlayfabManager.Instance.SignalOnCrownsChanged.AddListener(OnDataChange);
            }

            CheckRequirements();
        }

        public void UnlinkFromSourceObject()
        {
            if (PlayfabManager.Instance != null)
            {
                PlayfabManager.Instance.SignalOnCrownsChanged.RemoveListener(OnDataChange);
            }
        }

        public void CheckRequirements()
        {
            if (!IsEnabled)
            {
                return;
            }

            OnDataChange(-1);
        }

        public bool IsEnabled { get { return Enabled; } }
        #endregion

        #region Control Methods
        /// <summary>
        /// -1 marks "value not supplied": the crown count is then read from the manager. If the
        /// manager is absent the count stays -1, which stays below any positive CrownsToUnlock.
        /// </summary>
        void OnDataChange(int value = -1)
        {
            if (value < 0 && PlayfabManager.Instance != null)
            {
                value = PlayfabManager.Instance.Crowns;
            }

            CurrentCrownsCount = value;

            // The old state is kept so the changed event fires only on a transition. For example,
            // 30 crowns against 50 needed gives Unlocked false and a ratio of 0.6.
            var oldValue = Unlocked;

            Unlocked = CurrentCrownsCount >= CrownsToUnlock;
            Progress = MathHelper.Saturate(CurrentCrownsCount / (float)CrownsToUnlock);

            if (Unlocked != oldValue)
            {
                if (ReqChangedEvent != null)
                {
                    ReqChangedEvent();
                }
            }

            if (ProgressEvent != null)
            {
                ProgressEvent();
            }
        }
        #endregion
    }

}
