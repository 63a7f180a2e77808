using System.Collections.Generic;
using Assets.Scripts.Data.LiveOps;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Screens.LiveOps
{
    /// <summary>
    /// Holds the live-ops event state on the client: the player's event data and points, the
    /// reward track of the player's tier, and the result of the last mission. LiveOpsPlayfab fills
    /// it from the server; the event windows read it and record the rewards the server has handed
    /// out.
    /// </summary>
    public class LiveOpsManager : Singleton<LiveOpsManager>
    {
        /// <summary>
        /// The player's current and last event, as the server keeps them.
        /// </summary>
        public LiveOpsUserData LiveOpsUserData;

        /// <summary>
        /// The player's points in the current event.
        /// </summary>
        public int LiveOpsPoints;

        /// <summary>
        /// Milestone rewards (by points) and final rewards (by rank) of the player's tier.
        /// </summary>
        public LiveOpsRewards LiveOpsRewards;

        /// <summary>
        /// True once the server has answered the last finished mission with success.
        /// </summary>
        public bool ServerDataLoaded;

        /// <summary>
        /// The server's answer to the last finished mission; null from the next mission entry on.
        /// </summary>
        public LiveOpsFinishMissionResult MissionResultData;

        /// <summary>
        /// Called when the server has accepted the mission entry, so the mission's match may start.
        /// </summary>
        public void StartMatchChecked()
        {
            Debug.Log("[LiveOpsManager] Mission entry accepted by the server, starting the event match");
        }

        /// <summary>
        /// True when the player's points reach a milestone whose reward is not claimed yet.
        /// </summary>
        public bool IsAnyRewardUnclaimed()
        {
            if (LiveOpsRewards == null || LiveOpsRewards.ProgressRewards == null)
                return false;

            for (int i = 0; i < LiveOpsRewards.ProgressRewards.Count; i++)
            {
                if (LiveOpsPoints >= LiveOpsRewards.ProgressRewards[i].Points && !IsRewardClaimed(i))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The points of the nearest milestone above the player's points; -1 once every milestone
        /// is reached.
        /// </summary>
        public int GetNextRewardPointValue()
        {
            int next = -1;
            if (LiveOpsRewards == null || LiveOpsRewards.ProgressRewards == null)
                return next;

            foreach (LiveOpsRewardEntry entry in LiveOpsRewards.ProgressRewards)
            {
                if (entry.Points > LiveOpsPoints && (next == -1 || entry.Points < next))
                    next = entry.Points;
            }
            return next;
        }

        /// <summary>
        /// The points of the last milestone of the track, 0 without a track.
        /// </summary>
        public int GetHighestRewardPointValue()
        {
            int highest = 0;
            if (LiveOpsRewards == null || LiveOpsRewards.ProgressRewards == null)
                return highest;

            foreach (LiveOpsRewardEntry entry in LiveOpsRewards.ProgressRewards)
            {
                if (entry.Points > highest)
                    highest = entry.Points;
            }
            return highest;
        }

        /// <summary>
        /// index is the milestone's position in the progress rewards.
        /// </summary>
        public bool IsRewardClaimed(int index)
        {
            LiveOpsEventUserData currentEvent = CurrentEvent;
            return currentEvent != null && currentEvent.ClaimedRewards != null && currentEvent.ClaimedRewards.Contains(index);
        }

        /// <summary>
        /// Records locally a milestone that the server has handed out.
        /// </summary>
        public void AddClaimedReward(int index)
        {
            LiveOpsEventUserData currentEvent = CurrentEvent;
            if (currentEvent == null)
                return;

            if (currentEvent.ClaimedRewards == null)
                currentEvent.ClaimedRewards = new List<int>();
            currentEvent.ClaimedRewards.Add(index);
        }

        /// <summary>
        /// The final rewards of the tier that holds the one-based rank, or null when no tier holds
        /// it. A tier's Points is its last rank: with tiers at 3 and 10, rank 5 gets the second.
        /// </summary>
        public List<LiveOpsReward> GetFinalLiveOpsRewardByPosition(int rank)
        {
            if (LiveOpsRewards == null || LiveOpsRewards.FinalRewards == null)
                return null;

            int prevPoints = 0;
            foreach (LiveOpsRewardEntry tier in LiveOpsRewards.FinalRewards)
            {
                if (prevPoints < rank && tier.Points >= rank)
                    return tier.Rewards;
                prevPoints = tier.Points;
            }
            return null;
        }

        /// <summary>
        /// Records locally that the server has handed out the event's rank reward.
        /// </summary>
        public void ClaimFinalReward()
        {
            LiveOpsEventUserData currentEvent = CurrentEvent;
            if (currentEvent != null)
                currentEvent.ClaimedFinalReward = true;
        }

        private LiveOpsEventUserData CurrentEvent
        {
            get { return LiveOpsUserData != null ? LiveOpsUserData.CurrentEvent : null; }
        }
    }
}
