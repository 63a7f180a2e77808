using System;
using System.Collections.Generic;

namespace Assets.Scripts.Data.LiveOps
{
    public class LiveOpCurrentData
    {
        /// <summary>
        /// Current event ID for user
        /// </summary>
        public string CurrentLiveOpID;
        /// <summary>
        /// Current leaderboard version from player
        /// </summary>
        public int LbVer;
        /// <summary>
        /// Start Time to calculate the rest of time left to complete the current Live Ops Event
        /// </summary>
        public double StartTime;
        /// <summary>
        /// End Time of the Start Time of the current Live Ops Event
        /// </summary>
        public double EndTime;
    }

    public class LiveOpSetupReturn
    {
        /// <summary>
        /// Points and Tickets are leftovers from events that had ended by the time the player
        /// joined a new one.
        /// </summary>
        public LiveOpsUserData UserData;
        /// <summary>
        /// Points from events that ended when player joined a new one
        /// </summary>
        public int Points;
        /// <summary>
        /// Tickets from events that ended when player joined a new one
        /// </summary>
        public int Tickets;
    }

    [Serializable]
    public class LiveOpsUserData
    {
        /// <summary>
        /// The current event the player is participating
        /// </summary>
        public LiveOpsEventUserData CurrentEvent;
        /// <summary>
        /// The Last Event the player is participating
        /// </summary>
        public LiveOpsEventUserData LastEvent;
    }

    [Serializable]
    public class LiveOpsEventUserData
    {
        /// <summary>
        /// Current Tier that the player is on
        /// </summary>
        public string EventTier;
        /// <summary>
        /// Current leaderboard version from player
        /// Is used to know if the player is on new liveops from old liveops and request the correct things
        /// </summary>
        public int LbVer;
        /// <summary>
        /// The indexes of milestone rewards already claimed [can be repeated!]
        /// </summary>
        public List<int> ClaimedRewards;
        /// <summary>
        /// If the player already claimed the final reward for completing all missions
        /// </summary>
        public bool ClaimedFinalReward;
        /// <summary>
        /// The data from each mission (if that one is already completed or not)
        /// </summary>
        public List<LiveOpsMissionUserData> MissionsData;
        /// <summary>
        /// The data of a started mission (null if hasn't started any mission yet)
        /// </summary>
        public LiveOpsCurrentMissionData CurrentMission;
    }

    [Serializable]
    public class LiveOpsCurrentMissionData
    {
        /// <summary>
        /// The current mission from the player
        /// </summary>
        public int MissionIndex;
        /// <summary>
        /// The player challenge check
        /// </summary>
        public List<bool> Challenges;
        /// <summary>
        /// The player deck used on the mission
        /// </summary>
        public List<string> Deck;
    }

    /// <summary>
    /// Per-mission progress; Stars keeps only the best result.
    /// </summary>
    [Serializable]
    public class LiveOpsMissionUserData
    {
        /// <summary>
        /// Max is the player previous best stars
        /// </summary>
        public int Stars;
        /// <summary>
        /// Skips that the players still has for this mission
        /// </summary>
        public int SkipsRemaining;
        /// <summary>
        /// Each of the player veterans he has in the past Live Ops events
        /// </summary>
        public List<string> Veterans;
    }
}
