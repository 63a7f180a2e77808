/*
 * Holds each chest slot's contents and its unlock timer. The timer is kept as a start time in Unix
 * seconds plus a duration. StartTimer stamps the current UTC time and uses UT as the duration.
 * GetTimerState works out NotStarted, Running or Claimable from those values, and RemoveTimer
 * clears them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Objects.Chests;
using DorlaVia.Timer;
using UnityEngine;

namespace Assets.Scripts.Playfab.Data
{
    /*
     * data from server for each chest slot
     * 
     */
    [Serializable]
    public class ChestsData
    {
        public List<ChestSlotReward> SlotRewards;
    }

    [Serializable]
    public class ChestSlotReward
    {
        public ChestID ChestId;
        public ChestSlotID SlotId;

        /// <summary>
        /// A value of -1 means no timer. If either StartTime or Duration is negative, the state is
        /// NotStarted.
        /// </summary>
        public int StartTime = -1;
        public int Duration = -1;

        public int UT;

        public List<ServerSlotReward> Cards;
        public List<ServerSlotReward> Currs;
        public int Gift;

        public bool IsClaimable()
        {
            if (GetTimerState() == TimerController.TimerState.Claimable)
                return true;
            return false;
        }

        public bool IsRunning()
        {
            if (GetTimerState() == TimerController.TimerState.Running)
                return true;
            return false;
        }

        public TimerController.TimerState GetTimerState()
        {
            //if local data is not valid - return not started state 
            if (StartTime < 0 || Duration < 0)
            {
                return TimerController.TimerState.NotStarted;
            }

            //expect to get utc time in seconds non local
            DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // With StartTime 1000 and Duration 60, the end is 1060 seconds after the epoch.
            date = date.AddSeconds(StartTime);
            DateTime endTimerDate = date.AddSeconds(Duration);
            // The compare is strict, so the exact end moment still counts as Running.
            if (endTimerDate.CompareTo(DateTime.Now.ToUniversalTime()) < 0)
            {
                return TimerController.TimerState.Claimable;
            }

            return TimerController.TimerState.Running;
        }

        /// <summary>
        /// remove internal timer to restart after claim
        /// </summary>
        public void RemoveTimer()
        {
            StartTime = -1;
            Duration = -1;
        }

        public void StartTimer()
        {
            TimeSpan timeSpan = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, 0));
            // The cast to int drops the fractional seconds.
            StartTime = (int) timeSpan.TotalSeconds;
            // UT sets the timer length in seconds.
            Duration = UT;
        }

        [Serializable]
        public class ServerSlotReward
        {
            public string ID;
            public int Amount;

            public ServerSlotReward(string id, int amount)
            {
                ID = id;
                Amount = amount;
            }
        }
    }
}
