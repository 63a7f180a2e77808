/*
 * Keeps a saved list of timers, keyed by ID, with times in UTC ticks from its own clock, and
 * reports changes through one refresh signal. Creating, removing, changing or expiring a timer
 * saves the storage before dispatching, so listeners see state that is already written. RefreshAll
 * turns due timers into expired ones through Expire. Expire calls the per-ID expired listeners
 * first and then dispatches Expired on the signal. Expired timers that no per-ID listener handled
 * stay unconsumed until GetUnconsumedExpiredTimers hands each of them out once.
 */
using System;
using System.Collections.Generic;
using DorlaVia.Saving;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;

namespace DorlaVia.Timer
{
    /// <summary>
    /// The timer manager of the device: keeps the timers by ID in a data storage (so a timer goes
    /// on across a restart by its saved expiry), marks them expired when their time comes
    /// (RefreshAll, run every frame by the TimerManager) and tells its listeners.
    /// Its clock is the device's UTC time at the start of the game plus the time the game has run.
    /// </summary>
    public class LocalTimerManager : ITimerManager
    {
        private readonly JSDataStorage<TimersSO> _storage;
        private readonly Signal<TimerRefreshEvent, TimerInfoSO> _onRefreshSignal = new Signal<TimerRefreshEvent, TimerInfoSO>();
        /// <summary>
        /// One multicast delegate per timer ID. An ID whose last handler is removed is dropped from
        /// the dictionary.
        /// </summary>
        private readonly Dictionary<string, Action<TimerInfoSO>> _expiredListeners = new Dictionary<string, Action<TimerInfoSO>>();
        /// <summary>
        /// UtcNow is read only here, so GetCurrentTicks advances with real time and ignores later
        /// changes to the device clock.
        /// </summary>
        private readonly long _startTicks;

        public LocalTimerManager(string uniqueSaveID, string kluc)
        {
            _storage = new JSDataStorage<TimersSO>(uniqueSaveID, kluc);
            // Moves the origin back to the moment realtimeSinceStartup was 0. Example: UtcNow is T
            // and 2.5 s have run, so the origin is T - 25,000,000 ticks.
            _startTicks = DateTime.UtcNow.Ticks - SecondsToTicks(Time.realtimeSinceStartup);
        }

        public Signal<TimerRefreshEvent, TimerInfoSO> OnRefreshSignal
        {
            get { return _onRefreshSignal; }
        }

        /// <summary>
        /// This is the stored list, edited in place; edits persist only when Save runs.
        /// </summary>
        private List<TimerInfoSO> Timers
        {
            get { return _storage.Data.Timers; }
        }

        #region MODIFY Listeners & Clear

        public void AddExpiredTimerListener(string id, Action<TimerInfoSO> action)
        {
            Action<TimerInfoSO> listeners;
            // When the ID has no entry, listeners stays null and null + action is just action.
            // Adding the same action twice makes it run twice.
            _expiredListeners.TryGetValue(id, out listeners);
            _expiredListeners[id] = listeners + action;
        }

        public void RemoveExpiredTimerListener(string id, Action<TimerInfoSO> action)
        {
            Action<TimerInfoSO> listeners;
            if (_expiredListeners.TryGetValue(id, out listeners))
            {
                // Removes the most recently added occurrence of action. The result is null when
                // nothing remains, and then the key is dropped.
                listeners -= action;
                if (listeners == null)
                {
                    _expiredListeners.Remove(id);
                }
                else
                {
                    _expiredListeners[id] = listeners;
                }
            }
        }

        public void ClearAllExpired()
        {
            // Removed timers get no Disposed events; one GlobalRefresh with a null timer stands
            // for all of them.
            Timers.RemoveAll(t => t.IsExpired);
            OnGlobalChange();
        }

        public void ClearAllRunning()
        {
            Timers.RemoveAll(t => !t.IsExpired);
            OnGlobalChange();
        }

        public void Clear()
        {
            Timers.Clear();
            OnGlobalChange();
        }

        public TimerInfoSO CreateTimer(string id, float expiresInSeconds, string param = null)
        {
            // An existing timer with this ID is replaced without a Disposed event; only Added is
            // sent for the new one.
            var existing = GetTimerInfo(id);
            if (existing != null)
            {
                Timers.Remove(existing);
            }

            // Example: now is N and expiresInSeconds is 1.5, so ExpireTicks is N + 15,000,000. A
            // zero or negative duration makes the timer due, and it expires at the next
            // RefreshAll.
            var now = GetCurrentTicks();
            var timerInfo = new TimerInfoSO
            {
                ID = id,
                Param = param,
                Duration = expiresInSeconds,
                StartTicks = now,
                ExpireTicks = now + SecondsToTicks(expiresInSeconds)
            };
            Timers.Add(timerInfo);

            Save();
            _onRefreshSignal.Dispatch(TimerRefreshEvent.Added, timerInfo);
            return timerInfo;
        }

        public TimerInfoSO RemoveTimer(string id)
        {
            var timerInfo = GetTimerInfo(id);
            if (timerInfo == null)
            {
                return null;
            }

            Timers.Remove(timerInfo);
            Save();
            _onRefreshSignal.Dispatch(TimerRefreshEvent.Disposed, timerInfo);
            return timerInfo;
        }

        public bool IncreaseTimerIfRunning(string id, float increaseBySeconds)
        {
            var timerInfo = GetRunningTimerInfo(id);
            // ChangeDuration keeps StartTicks, so the expiry moves by the amount. Example: 60 s
            // started at S, plus 30 s, expires at S + 90 s. Decreasing below the elapsed time
            // makes the timer due; it expires at the next RefreshAll, not here.
            return timerInfo != null && ChangeDuration(timerInfo, timerInfo.Duration + increaseBySeconds);
        }

        public bool DecreaseTimerIfRunning(string id, float decreaseBySeconds)
        {
            var timerInfo = GetRunningTimerInfo(id);
            return timerInfo != null && ChangeDuration(timerInfo, timerInfo.Duration - decreaseBySeconds);
        }

        public bool ChangeTimerDurationIfRunning(string id, float durationInSeconds)
        {
            var timerInfo = GetRunningTimerInfo(id);
            if (timerInfo == null)
            {
                return false;
            }

            // A new start, so the whole new duration counts from now.
            timerInfo.StartTicks = GetCurrentTicks();
            return ChangeDuration(timerInfo, durationInSeconds);
        }

        public bool SetExpiredIfRunning(TimerInfoSO timerInfo)
        {
            // Contains compares references, so an object no longer in the list, such as one
            // replaced by CreateTimer or RefreshTimerInfo, is rejected.
            if (timerInfo == null || timerInfo.IsExpired || !Timers.Contains(timerInfo))
            {
                return false;
            }

            // Expired now: nothing remains of it.
            var now = GetCurrentTicks();
            // The expiry is only pulled forward; an expiry already in the past is kept.
            if (timerInfo.ExpireTicks > now)
            {
                timerInfo.ExpireTicks = now;
            }

            Expire(timerInfo);
            return true;
        }

        public bool SetExpiredIfRunning(string id)
        {
            return SetExpiredIfRunning(GetRunningTimerInfo(id));
        }

        public void SetAllExpired()
        {
            // Iterates a copy because Expire callbacks may add or remove timers meanwhile.
            foreach (var timerInfo in Timers.ToArray())
            {
                SetExpiredIfRunning(timerInfo);
            }
        }

        #endregion

        #region READ Getters

        public TimerInfoSO GetTimerInfo(string id)
        {
            return Timers.Find(t => t.ID == id);
        }

        public TimerInfoSO GetRunningTimerInfo(string id)
        {
            var timerInfo = GetTimerInfo(id);
            return timerInfo != null && !timerInfo.IsExpired ? timerInfo : null;
        }

        public TimerInfoSO GetExpiredTimerInfo(string id)
        {
            var timerInfo = GetTimerInfo(id);
            return timerInfo != null && timerInfo.IsExpired ? timerInfo : null;
        }

        public void GetUnconsumedExpiredTimers(Action<TimerInfoSO> callbackAction)
        {
            // Consumed flags are set and saved before any callback runs, so a later call does not
            // return these timers again, even if a callback starts new timers.
            var unconsumed = Timers.FindAll(t => t.IsExpired && !t.Consumed);
            if (unconsumed.Count == 0)
            {
                return;
            }

            foreach (var timerInfo in unconsumed)
            {
                timerInfo.Consumed = true;
            }

            Save();

            foreach (var timerInfo in unconsumed)
            {
                callbackAction(timerInfo);
            }
        }

        public List<TimerInfoSO> GetRunningTimersWithPrefix(string prefix)
        {
            // Matches by ordinal prefix; an empty prefix matches every ID.
            return Timers.FindAll(t => !t.IsExpired && t.ID.StartsWith(prefix, StringComparison.Ordinal));
        }

        public List<TimerInfoSO> GetExpiredTimersWithPrefix(string prefix)
        {
            return Timers.FindAll(t => t.IsExpired && t.ID.StartsWith(prefix, StringComparison.Ordinal));
        }

        public List<TimerInfoSO> GetTimersWithPrefix(string prefix)
        {
            return Timers.FindAll(t => t.ID.StartsWith(prefix, StringComparison.Ordinal));
        }

        /// <summary>
        /// Seconds left until the timer expires; 0 once it has expired (or for no timer).
        /// </summary>
        public double GetTimerExpirationDuration(TimerInfoSO timer)
        {
            if (timer == null || timer.IsExpired)
            {
                return 0d;
            }

            // Example: ExpireTicks 50,000,000 ticks ahead of now gives 5.0 s. A timer that is due
            // but not yet marked by RefreshAll gives 0 through the clamp below.
            var remaining = (timer.ExpireTicks - GetCurrentTicks()) / (double)TimeSpan.TicksPerSecond;
            return remaining > 0d ? remaining : 0d;
        }

        public string GetTimerExpirationDurationFormat(TimerInfoSO timerInfoSO)
        {
            return DateTimeHelper.TimeToStringHighest2(GetTimerExpirationDuration(timerInfoSO));
        }

        public string GetTimerExpirationDurationFormat(string timerID)
        {
            return GetTimerExpirationDurationFormat(GetTimerInfo(timerID));
        }

        public bool IsTimerRunning(string id)
        {
            return GetRunningTimerInfo(id) != null;
        }

        public bool IsTimerExpired(string id)
        {
            return GetExpiredTimerInfo(id) != null;
        }

        public bool IsTimerDefined(string id)
        {
            return GetTimerInfo(id) != null;
        }

        #endregion

        public bool RefreshTimerInfo(TimerInfoSO timerInfo)
        {
            // timerInfo must not be null. It is matched by ID and replaces the stored object, so
            // references to the old object no longer pass the Contains check in
            // SetExpiredIfRunning.
            var index = Timers.FindIndex(t => t.ID == timerInfo.ID);
            if (index < 0)
            {
                return false;
            }

            Timers[index] = timerInfo;
            Save();
            _onRefreshSignal.Dispatch(TimerRefreshEvent.Updated, timerInfo);
            return true;
        }

        /// <summary>
        /// Marks every running timer whose time has come as expired.
        /// </summary>
        public void RefreshAll()
        {
            var now = GetCurrentTicks();
            // The due timers are collected once, with the same now for all of them.
            var due = Timers.FindAll(t => !t.IsExpired && t.ExpireTicks <= now);

            // A listener may start or remove timers, so the due ones are taken first.
            for (var i = 0; i < due.Count; i++)
            {
                // An earlier listener in this loop may already have removed or expired this one.
                if (!due[i].IsExpired && Timers.Contains(due[i]))
                {
                    Expire(due[i]);
                }
            }
        }

        public DateTime GetCurrentDateTime()
        {
            return new DateTime(GetCurrentTicks(), DateTimeKind.Utc);
        }

        public long GetCurrentTicks()
        {
            return _startTicks + SecondsToTicks(Time.realtimeSinceStartup);
        }

        public void Save()
        {
            _storage.Save();
        }

        private bool ChangeDuration(TimerInfoSO timerInfo, float durationInSeconds)
        {
            timerInfo.Duration = durationInSeconds;
            // The expiry counts from the original start, not from now.
            timerInfo.ExpireTicks = timerInfo.StartTicks + SecondsToTicks(durationInSeconds);
            Save();
            _onRefreshSignal.Dispatch(TimerRefreshEvent.Updated, timerInfo);
            return true;
        }

        /// <summary>
        /// Marks the timer expired, hands it to its expired listeners and tells everybody.
        /// </summary>
        private void Expire(TimerInfoSO timerInfo)
        {
            timerInfo.IsExpired = true;

            Action<TimerInfoSO> listeners;
            // A timer counts as consumed only when a per-ID listener exists. If the key is
            // missing, listeners stays null and the call below is skipped.
            if (_expiredListeners.TryGetValue(timerInfo.ID, out listeners) && listeners != null)
            {
                timerInfo.Consumed = true;
            }

            // Saving before the callbacks means the expired and consumed flags are written even if
            // a callback throws.
            Save();

            if (listeners != null)
            {
                listeners(timerInfo);
            }

            // The signal is dispatched after the per-ID listeners, so signal listeners see
            // Consumed already set.
            _onRefreshSignal.Dispatch(TimerRefreshEvent.Expired, timerInfo);
        }

        private void OnGlobalChange()
        {
            Save();
            // GlobalRefresh carries a null timer, so handlers must check the event before using
            // it.
            _onRefreshSignal.Dispatch(TimerRefreshEvent.GlobalRefresh, null);
        }

        private static long SecondsToTicks(double seconds)
        {
            // TicksPerSecond is 10,000,000, so 1.5 s gives 15,000,000 ticks. The cast truncates
            // fractions of a tick toward zero.
            return (long)(seconds * TimeSpan.TicksPerSecond);
        }
    }
}
