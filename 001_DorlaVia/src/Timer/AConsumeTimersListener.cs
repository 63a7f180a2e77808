using DorlaVia.Utils;
using UnityEngine;

namespace DorlaVia.Timer
{
    /// <summary>
    /// Base of the objects that act on expired timers: OnConsume gets each timer when it expires,
    /// and, at start, the timers that expired unseen (for example while the game was closed).
    /// </summary>
    public abstract class AConsumeTimersListener : MonoBehaviour
    {
        private ITimerManager _timerManager;

        protected virtual void Start()
        {
            _timerManager = Singleton<TimerManager>.Instance.tm;
            _timerManager.OnRefreshSignal.AddListener(OnTimerRefresh);
            _timerManager.GetUnconsumedExpiredTimers(OnConsume);
        }

        protected virtual void OnDestroy()
        {
            if (_timerManager != null)
            {
                _timerManager.OnRefreshSignal.RemoveListener(OnTimerRefresh);
                _timerManager = null;
            }
        }

        private void OnTimerRefresh(TimerRefreshEvent refreshEvent, TimerInfoSO timerInfo)
        {
            if (refreshEvent == TimerRefreshEvent.Expired)
            {
                // Seen now, so it is not handed over again at the next start.
                timerInfo.Consumed = true;
                OnConsume(timerInfo);
            }
        }

        protected abstract void OnConsume(TimerInfoSO timer);
    }
}
