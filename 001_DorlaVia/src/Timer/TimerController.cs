using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using strange.extensions.signal.impl;
using UnityEngine;

namespace DorlaVia.Timer
{
    /// <summary>
    /// Shows one timer of the TimerManager, picked by its ID: starts, shortens, expires and removes
    /// it, follows its state (also when another controller or the manager changes it) and, while
    /// it runs and the controller is enabled, reports the remaining time every frame.
    /// </summary>
    public class TimerController : AViewBehaviour
    {
        /// <summary>
        /// The state of the controller's timer: four states, each also known under the other names
        /// below.
        /// </summary>
        public enum TimerState
        {
            /// <summary>The controller has no timer ID.</summary>
            NeverRan = 0,
            /// <summary>No timer runs under the controller's ID: none was started, or it was removed.</summary>
            WaitingToStart = 1,
            /// <summary>The timer runs.</summary>
            Running = 2,
            /// <summary>The timer's time is up (until it is removed or started again).</summary>
            Expired = 3,

            Initial = NeverRan,
            Created = NeverRan,
            NotStarted = NeverRan,
            NOT_STARTED = NeverRan,
            NOT_SET = NeverRan,
            StateIdle = NeverRan,
            NotRunning = NeverRan,

            Disabled = WaitingToStart,
            Idle = WaitingToStart,
            NOT_RUNNING = WaitingToStart,
            RUNNING = WaitingToStart,
            StateReady = WaitingToStart,
            Paused = WaitingToStart,

            Active = Running,
            STOPPED = Running,
            StateRunning = Running,

            Stopped = Expired,
            Finished = Expired,
            Claimable = Expired,
            OVERTIME = Expired,
            WAITING_RESPONSE = Expired,
            StateComplete = Expired
        }

        [SerializeField]
        private string _timerID;

        private TimerState _state = TimerState.NeverRan;
        private bool _stateKnown;
        private ITimerManager _linkedManager;

        private readonly Signal<TimerState> _signalOnTimerStateChange = new Signal<TimerState>();
        private readonly Signal<double> _signalOnTimeChange = new Signal<double>();

        /// <summary>
        /// Dispatched with the new state whenever the state changes.
        /// </summary>
        public Signal<TimerState> SignalOnTimerStateChange
        {
            get { return _signalOnTimerStateChange; }
        }

        /// <summary>
        /// Dispatched every frame with the remaining seconds while the timer runs.
        /// </summary>
        public Signal<double> SignalOnTimeChange
        {
            get { return _signalOnTimeChange; }
        }

        public string TimerID
        {
            get { return _timerID; }
            set { SetTimerID(value); }
        }

        public TimerState State
        {
            get
            {
                Link();
                return _state;
            }
        }

        /// <summary>
        /// The timer's record in the manager, or null when there is none.
        /// </summary>
        public TimerInfoSO CurrentTimerInfo
        {
            get { return string.IsNullOrEmpty(_timerID) ? null : Manager.GetTimerInfo(_timerID); }
        }

        /// <summary>
        /// The parameter that the timer was started with (null without a timer).
        /// </summary>
        public string TimerParam
        {
            get
            {
                var timerInfo = CurrentTimerInfo;
                return timerInfo != null ? timerInfo.Param : null;
            }
        }

        private ITimerManager Manager
        {
            get { return Singleton<TimerManager>.Instance.tm; }
        }

        public void SetTimerID(string timerID)
        {
            _timerID = timerID;
            Link();
            RefreshState();
        }

        /// <summary>
        /// Starts the timer anew for the given seconds (a running or expired one is replaced).
        /// </summary>
        public void StartTimer(double seconds, string param = null)
        {
            if (string.IsNullOrEmpty(_timerID))
            {
                Debug.LogErrorFormat("[TimerController] '{0}' has no timer ID to start.", name);
                return;
            }

            Link();
            Manager.CreateTimer(_timerID, (float)seconds, param);
        }

        /// <summary>
        /// Ends the timer now if it runs.
        /// </summary>
        public void ExpireTimer()
        {
            if (!string.IsNullOrEmpty(_timerID))
            {
                Link();
                Manager.SetExpiredIfRunning(_timerID);
            }
        }

        /// <summary>
        /// Removes the timer if it has expired.
        /// </summary>
        public void RemoveExpiredTimer()
        {
            if (!string.IsNullOrEmpty(_timerID) && Manager.IsTimerExpired(_timerID))
            {
                Link();
                Manager.RemoveTimer(_timerID);
            }
        }

        /// <summary>
        /// Shortens the running timer by the given seconds (it expires at the next check when
        /// nothing is left).
        /// </summary>
        public void RemoveTime(float seconds)
        {
            if (!string.IsNullOrEmpty(_timerID))
            {
                Link();
                Manager.DecreaseTimerIfRunning(_timerID, seconds);
            }
        }

        public double GetRemainingTimeInSeconds()
        {
            var timerInfo = CurrentTimerInfo;
            return timerInfo != null ? Manager.GetTimerExpirationDuration(timerInfo) : 0d;
        }

        /// <summary>
        /// Called every frame while the timer runs (and when it starts), after SignalOnTimeChange.
        /// </summary>
        public virtual void UpdateTime()
        {
        }

        /// <summary>
        /// Called with the new state before SignalOnTimerStateChange is dispatched.
        /// </summary>
        protected virtual void OnStateChange(TimerState newState)
        {
        }

        protected virtual void OnEnable()
        {
            Link();
            RefreshState();
        }

        protected virtual void Update()
        {
            if (_state == TimerState.Running)
            {
                TickTime();
            }
        }

        protected override void OnDestroy()
        {
            if (_linkedManager != null)
            {
                _linkedManager.OnRefreshSignal.RemoveListener(OnTimerRefresh);
                _linkedManager = null;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Starts following the manager's changes (once), and learns the first state.
        /// </summary>
        private void Link()
        {
            if (_linkedManager != null)
            {
                return;
            }

            _linkedManager = Manager;
            _linkedManager.OnRefreshSignal.AddListener(OnTimerRefresh);
            RefreshState();
        }

        private void OnTimerRefresh(TimerRefreshEvent refreshEvent, TimerInfoSO timerInfo)
        {
            if (refreshEvent == TimerRefreshEvent.GlobalRefresh || (timerInfo != null && timerInfo.ID == _timerID))
            {
                RefreshState();

                // A running timer that was restarted, lengthened or shortened shows its new time
                // at once.
                if (refreshEvent != TimerRefreshEvent.GlobalRefresh && _state == TimerState.Running)
                {
                    TickTime();
                }
            }
        }

        private void RefreshState()
        {
            TimerState newState;
            if (string.IsNullOrEmpty(_timerID))
            {
                newState = TimerState.NeverRan;
            }
            else
            {
                var timerInfo = Manager.GetTimerInfo(_timerID);
                newState = timerInfo == null
                    ? TimerState.WaitingToStart
                    : timerInfo.IsExpired ? TimerState.Expired : TimerState.Running;
            }

            if (_stateKnown && newState == _state)
            {
                return;
            }

            _stateKnown = true;
            _state = newState;

            OnStateChange(newState);
            _signalOnTimerStateChange.Dispatch(newState);

            if (_state == TimerState.Running)
            {
                TickTime();
            }
        }

        private void TickTime()
        {
            _signalOnTimeChange.Dispatch(GetRemainingTimeInSeconds());
            UpdateTime();
        }
    }
}
