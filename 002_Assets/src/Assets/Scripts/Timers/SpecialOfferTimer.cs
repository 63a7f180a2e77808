using System;
using DorlaVia.Timer;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Timers
{
    public class SpecialOfferTimer : TimerController
    {
        public int HourDuration { get; private set; }
        public string Param;

        /// <summary>
        /// Stays null until OnTimerExpiredSignal is first read, so completion dispatches nothing if
        /// no listener ever asked for it.
        /// </summary>
        private Signal _onTimerExpiredSignal;

        /// <summary>
        /// RunTimer sets this to the full duration and SaveTimerState overwrites it; ResumeTimer
        /// restarts from whichever value it holds.
        /// </summary>
        private double _remainingSeconds;

        public Signal OnTimerExpiredSignal
        {
            get
            {
                if (_onTimerExpiredSignal == null)
                {
                    _onTimerExpiredSignal = new Signal();
                }
                return _onTimerExpiredSignal;
            }
        }

        /// <summary>
        /// Starts an offer lasting a whole number of hours and stores param so it can be passed
        /// again on resume.
        /// </summary>
        public void RunTimer(int hours, string param)
        {
            HourDuration = hours;
            Param = param;
            _remainingSeconds = GetStartTimeInSeconds();
            StartTimer(GetStartTimeInSeconds(), Param);
            SetTimerID(TimerID);
        }
        
        public void ResumeTimer()
        {
            StartTimer(_remainingSeconds, Param);
            SetTimerID(TimerID);
        }

        public float GetStartTimeInSeconds()
        {
            // Example: 24 hours gives 86400 seconds, computed as an int product and then returned
            // as float.
            return HourDuration * 3600;
        }

        public void SaveTimerState()
        {
            _remainingSeconds = GetRemainingTimeInSeconds();
        }

        /// <summary>
        /// Unlike GetStartTimeInSeconds, this reads the duration the running timer was actually
        /// started with.
        /// </summary>
        public float GetTotalTimeInSeconds()
        {
            return CurrentTimerInfo.Duration;
        }

        protected override void OnStateChange(TimerState newState)
        {
            switch (newState)
            {
                case TimerState.StateIdle:
                    break;
                case TimerState.StateReady:
                    break;
                case TimerState.StateRunning:
                    break;
                case TimerState.StateComplete:
                    // Param takes the completed timer's TimerParam before listeners of the expiry
                    // signal run.
                    Param = TimerParam;
                    if (_onTimerExpiredSignal != null)
                    {
                        _onTimerExpiredSignal.Dispatch();
                    }
                    break;
                default:
                    // Any state outside the four handled values throws.
                    throw new ArgumentOutOfRangeException(nameof(newState));
            }
        }
    }
}
