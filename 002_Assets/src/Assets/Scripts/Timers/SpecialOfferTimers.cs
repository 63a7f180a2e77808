/*
 * Holds a static, lazily created OnOfferExpiredSignal that all instances share, and handles
 * consumed timers with an empty OnConsume, so consuming a timer causes no action here.
 */
using DorlaVia.Timer;
using strange.extensions.signal.impl;

namespace Assets.Scripts.Timers
{
    public class SpecialOfferTimers : AConsumeTimersListener
    {
        private static Signal _offerExpiredSignal;
        public static Signal OnOfferExpiredSignal
        {
            get
            {
                if (_offerExpiredSignal == null)
                {
                    _offerExpiredSignal = new Signal();
                }
                return _offerExpiredSignal;
            }
        }

        protected override void OnConsume(TimerInfoSO timer)
        {
        }
    }
}
