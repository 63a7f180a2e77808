using System;
using strange.extensions.signal.impl;
using System.Collections.Generic;

namespace DorlaVia.Timer
{
    /// <summary>
    /// Event kind sent with OnRefreshSignal; GlobalRefresh covers a change to all timers rather
    /// than a single one.
    /// </summary>
    public enum TimerRefreshEvent { GlobalRefresh, Added, Updated, Expired, Disposed}

    public interface ITimerManager
    {
        /// <summary>
        /// Raised with the event kind and the affected timer.
        /// </summary>
        Signal<TimerRefreshEvent, TimerInfoSO> OnRefreshSignal {get;}
		#region MODIFY Listeners & Clear
		/// <summary>
		/// Listeners are keyed by timer id, so each must be removed with the same id and delegate
		/// it was added with.
		/// </summary>
		void AddExpiredTimerListener( string id, Action<TimerInfoSO> action ); // When timer gets expired
		void RemoveExpiredTimerListener( string id, Action<TimerInfoSO> action ); // If you don't care anymore, remember to release listener

		/// <summary>
		/// Only expired timers are dropped; running ones stay.
		/// </summary>
		void ClearAllExpired(); // TimerInfoSOs marked as expired will be released
        /// <summary>
        /// Drops running timers; ClearAllExpired handles the expired ones.
        /// </summary>
        void ClearAllRunning();
        void Clear(); // Clears all historical and running TimerInfoSOs


		// Creates a new Running timer info so overwrite an existing one (for that ID) if it exists. Even expired timers.
		TimerInfoSO CreateTimer(string id, float expiresInSeconds, string param = null);
        // Removes the timer weahter it's marked as Expired or Running, doesn't call OnExpired listeners
        TimerInfoSO RemoveTimer(string id); // Return timer info if it was removed or null if nothing was removed

		// Changes the expiration limit and sets up a new start to take the new limit into account.
		// (InitialTime(old limit), StartTime(new) => ExpirationTime(new). If oldLimit is lower than current time the timer's will expire next time we check on it
		bool IncreaseTimerIfRunning(string id, float increaseBySeconds); // shortcut if you want to extend a timer's duration
		/// <summary>
		/// Shortening a timer can push its expiry into the past, and it then expires at the next
		/// check.
		/// </summary>
		bool DecreaseTimerIfRunning(string id, float decreaseBySeconds); // shortcut if you want to shorten a timer's duration
		/// <summary>
		/// Example: a 60 second timer changed to 30 seconds expires 30 seconds after the new start.
		/// </summary>
		bool ChangeTimerDurationIfRunning(string id, float durationInSeconds); // Changes the expiration limit and sets up a new start to take the new limit into account.
		/// <summary>
		/// Returns false when the timer was not running, and then nothing changes.
		/// </summary>
		bool SetExpiredIfRunning( TimerInfoSO timerInfo ); // Shortcut to force expiration of a timer that is still running and mark timer flags as Expired completed if successfully cancelled
        bool SetExpiredIfRunning( string id ); // Shortcut to force expiration of a timer that is still running and mark timer flags as Expired completed if successfully cancelled
        /// <summary>
        /// Marks every running timer as expired.
        /// </summary>
        void SetAllExpired();
        #endregion

        #region READ Getters
        //------
        //GETTERS
        //------
        // Returns any timer that has been registered through CreateTimer regardless of whether it has expired or is still running. returns null if requested id could not be found.
        TimerInfoSO GetTimerInfo(string id);
        /// <summary>
        /// Returns null unless the timer with this id is running.
        /// </summary>
        TimerInfoSO GetRunningTimerInfo(string id);
        /// <summary>
        /// Returns null unless the timer with this id has expired.
        /// </summary>
        TimerInfoSO GetExpiredTimerInfo(string id);

        // Retrieves expired timers not yet processed by the client side who registered for an expired listener where each timer returned was unfired
        void GetUnconsumedExpiredTimers(Action<TimerInfoSO> callbackAction);

        /// <summary>
        /// Matches timers by id prefix, so a shared prefix such as "shop_" groups related timers.
        /// </summary>
        List<TimerInfoSO> GetRunningTimersWithPrefix( string prefix );
        List<TimerInfoSO> GetExpiredTimersWithPrefix( string prefix );
        /// <summary>
        /// Covers both running and expired timers.
        /// </summary>
        List<TimerInfoSO> GetTimersWithPrefix( string prefix );

        // Returns elapsed duration in seconds that this timer has been expired. Returns 0 if timer hadn't expired yet, and Epoch Expiration Date if timer was found expired (and currently unlocked)
        double GetTimerExpirationDuration(TimerInfoSO timer );
        /// <summary>
        /// The overloads take either the timer object or its id.
        /// </summary>
        string GetTimerExpirationDurationFormat(TimerInfoSO timerInfoSO);
        string GetTimerExpirationDurationFormat(string timerID);

        // return true if a timer was found in the Running timer list;
        bool IsTimerRunning( string id);

        // return true if the timer was not found in the Running timer list;
        bool IsTimerExpired( string id);
        /// <summary>
        /// True for a timer in either state, unlike IsTimerRunning or IsTimerExpired.
        /// </summary>
        bool IsTimerDefined ( string id );
        //------
        #endregion

        // Manualy refreshes an existing timer (bypasses internal checks and balances so could loose private timerInfo.flags such as OnExpired or OnRefresh)
        // return true if the timer was found and refreshed
        bool RefreshTimerInfo( TimerInfoSO timerInfo );

        // Manual refresh all timers running and update their current duration
        void RefreshAll();

        DateTime GetCurrentDateTime();
        /// <summary>
        /// Gives the same clock as GetCurrentDateTime, as ticks; use it to compare times against
        /// timers.
        /// </summary>
        long GetCurrentTicks(); // This time includes game logged in time and device time at start of game

        //Force Save
        void Save();
    }
}
