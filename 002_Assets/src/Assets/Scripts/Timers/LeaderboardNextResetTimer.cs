/*
 * Shows the time left until a leaderboard's next reset by starting a TimerController with the
 * seconds between now and the leaderboard's NextReset. If the leaderboard data is missing or
 * stale, it shows a placeholder and requests a server update. The leaderboard's loaded signal then
 * reruns RefreshTimer, and timer expiry requests another update so the countdown restarts for the
 * following period.
 */
using System;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using DorlaVia.Timer;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Timers
{
    public class LeaderboardNextResetTimer : MonoBehaviour
    {
        public LeaderboardType LeaderboardType;
        public TimerController Timer;
        public TextMeshProUGUI TimerDisplay;
        public string TimerID{get { return Leaderboard != null ? Leaderboard.StatisticName : null; }}
        
        private Leaderboard _leaderboard;
        /// <summary>
        /// Cached after the first successful lookup; while GetLeaderboard returns null, the lookup
        /// is retried on each access.
        /// </summary>
        private Leaderboard Leaderboard
        {
            get
            {
                if (_leaderboard == null)
                {
                    _leaderboard = Leaderboards.Instance.GetLeaderboard(LeaderboardType);
                }
                return _leaderboard;
            }
        }

        private void Awake()
        {
             // The timer ID is the leaderboard's statistic name, or null when no leaderboard
             // exists for the type.
             Timer.TimerID = TimerID;
        }

        private void RefreshTimer()
        {
            // If a load is already in progress, the code falls through and uses whatever NextReset
            // is present. Otherwise, the requested load later calls RefreshTimer again through
            // SignalOnLoaded.
            if (!Leaderboard.IsLoadedAndRecent && !Leaderboard.IsLoading)
            {
                DisableTimerDisplay();
                Leaderboard.UpdateFromServer();
                return;
            }
            
            if (Leaderboard.NextReset != null)
            {
                // For example, a reset at 12:00 UTC with the clock at 11:30 UTC starts a
                // 1800-second countdown.
                var t = Leaderboard.NextReset.Value - DateTime.UtcNow;
                Timer.StartTimer(t.TotalSeconds);
            }
            else
            {
                DisableTimerDisplay();
            }
        }

        private void OnEnable()
        {
            Timer.SignalOnTimerStateChange.RemoveListener(OnTimerChanged);
            Timer.SignalOnTimerStateChange.AddListener(OnTimerChanged);
            if (Leaderboard == null)
            {
                DisableTimerDisplay();
                return;
            }
            Leaderboard.SignalOnLoaded.AddListener(RefreshTimer);
            RefreshTimer();
        }

        private void OnDisable()
        {
            Timer.SignalOnTimerStateChange.RemoveListener(OnTimerChanged);
            if (Leaderboard != null)
            {
                Leaderboard.SignalOnLoaded.RemoveListener(RefreshTimer);
            }
        }

        private void OnTimerChanged(TimerController.TimerState state)
        {
            if (state == TimerController.TimerState.Expired)
            {
                Leaderboard.UpdateFromServer();
            }

            // Removing first avoids stacking tick listeners and leaves none attached unless the
            // timer is Active.
            Timer.SignalOnTimeChange.RemoveListener(UpdateTime);
            if (state == TimerController.TimerState.Active)
            {
                Timer.SignalOnTimeChange.AddListener(UpdateTime);
            }
        }

        private void UpdateTime(double remainingTime)
        {
            TimerDisplay.text = DateTimeHelper.TimeToStringHighest2(remainingTime);
        }

        private void DisableTimerDisplay()
        {
            TimerDisplay.text = "---";
        }
    }
}
