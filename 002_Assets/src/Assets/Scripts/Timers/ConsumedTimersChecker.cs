/*
 * Turns consumed timers into game-wide signals: the base listener hands each consumed TimerInfoSO
 * to OnConsume, which checks its ID against the free offer and free chest timer IDs and dispatches
 * the matching static signal. Each signal is created lazily by its property getter, so it only
 * exists once some code has read that property.
 */
using DorlaVia.Timer;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Timers
{
    public class ConsumedTimersChecker : AConsumeTimersListener
    {
        private static Signal _onFreeOfferTimerExpired;
        private static Signal _buildingExpiredSignal;
        private static Signal _onFreeChestTimerExpired;

        public static Signal OnFreeOfferTimerExpired
        {
            get
            {
                if (_onFreeOfferTimerExpired == null) _onFreeOfferTimerExpired = new Signal();
                return _onFreeOfferTimerExpired;
            }
        }

        public static Signal OnBuildingExpiredSignal
        {
            get
            {
                if (_buildingExpiredSignal == null) _buildingExpiredSignal = new Signal();

                return _buildingExpiredSignal;
            }
        }

        public static Signal OnFreeChestTimerExpired
        {
            get
            {
                if (_onFreeChestTimerExpired == null) _onFreeChestTimerExpired = new Signal();
                return _onFreeChestTimerExpired;
            }
        }

        protected override void OnConsume(TimerInfoSO timer)
        {
            // Dispatch goes through the backing fields, not the properties, so a matching ID does
            // nothing if no code has read the property yet.
            if (timer.ID == FreeOfferTimerController.FreeOfferTimerID)
            {
                if (_onFreeOfferTimerExpired != null) _onFreeOfferTimerExpired.Dispatch();
            }
            else if (timer.ID == FreeChestTimer.Timer1ID)
            {
                if (_onFreeChestTimerExpired != null) _onFreeChestTimerExpired.Dispatch();
            }
        }
    }
}
