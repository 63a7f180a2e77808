using System;

namespace DorlaVia.Timer
{
    /// <summary>
    /// The saved record of one timer of the timer manager: its ID and parameter, when it started
    /// and when it expires (ticks of the manager's clock, UTC), and whether its expiry was marked
    /// and handed to a listener.
    /// </summary>
    [Serializable]
    public class TimerInfoSO
    {
        public string ID;
        public string Param;
        /// <summary>Seconds from StartTicks to ExpireTicks.</summary>
        public float Duration;
        public long StartTicks;
        public long ExpireTicks;
        public bool IsExpired;
        /// <summary>True once the expiry was handed to an expired listener or a consumer.</summary>
        public bool Consumed;
    }
}
