/*
 * Leaderboard for the current live-ops event whose statistic name is the player's event tier,
 * falling back to "Tier1" when no current event is known. Entries come from the
 * GetLiveOpsLeaderboard CloudScript function, and the player's own entry is the first row of the
 * around-player result.
 */
using System;
using System.Linq;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.LiveOps;
using DorlaVia.Server;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Assets.Scripts.Playfab
{
    public class LiveOpsLeaderboard : Leaderboard
    {
        public LiveOpsLeaderboard() : base(GetTier(), false, 100)
        {
        }

        /// <summary>
        /// Re-reads the tier on each refresh because the current event may have changed since
        /// construction. The call goes straight to PlayFabClientAPI, so it gets none of
        /// CloudScript's timeout, retry or pop-ups.
        /// </summary>
        public override void UpdateFromServer()
        {
            if (!PlayfabManager.Instance.IsLoggedIn)
            {
                return;
            }

            StatisticName = GetTier();
            IsLoading = true;

            PlayFabClientAPI.ExecuteCloudScript<GetLeaderboardResult>(new ExecuteCloudScriptRequest()
            {
                FunctionName = "GetLiveOpsLeaderboard",
                FunctionParameter = new { ProfileConstraints },
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            },
            (result) =>
            {
                // The function result is cast directly to GetLeaderboardResult; a null result is
                // then ignored.
                OnSeasonLeaderboardReceived((GetLeaderboardResult)result.FunctionResult);
            },
            (error) =>
            {
                IsLoading = false;
                Debug.LogWarning(error.GenerateErrorReport());
            },
            null);
        }

        void OnSeasonLeaderboardReceived(GetLeaderboardResult result)
        {
            if (result != null)
            {
                OnGetLeaderboardSuccess(result);
            }
        }

        /// <summary>
        /// Each link of the chain is checked for null, so this works before LiveOpsManager or its
        /// user data exist.
        /// </summary>
        private static string GetTier()
        {
            if (LiveOpsManager.Instance != null &&
                LiveOpsManager.Instance.LiveOpsUserData != null &&
                LiveOpsManager.Instance.LiveOpsUserData.CurrentEvent != null)
            {
                return LiveOpsManager.Instance.LiveOpsUserData.CurrentEvent.EventTier;
            }
            else
            {
                return "Tier1";
            }
        }
        public override string GetResetTimerID()
        {
            return "LiveOpsEventFinish";
        }
        /// <summary>
        /// An empty or missing list leaves OwnEntry as it was, but the refresh signal is dispatched
        /// either way.
        /// </summary>
        protected override void OnPlayerPositionLoaded(GetLeaderboardAroundPlayerResult result)
        {
            IsLoadingOwnPosition = false;

            if (result.Leaderboard == null ||
                result.Leaderboard.Count < 1)
            {
                SignalOnOwnPositionRefreshed.Dispatch();
                return;
            }

            OwnEntry = result.Leaderboard[0];

            SignalOnOwnPositionRefreshed.Dispatch();
        }
    }
}
