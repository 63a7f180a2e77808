using System;
using DorlaVia.Utils;

namespace DorlaVia.Timer
{
    /// <summary>
    /// Time helpers of the timers (UTC).
    /// </summary>
    public static class TimerUtils
    {
        /// <summary>
        /// Seconds from now to the next time the UTC clock shows the given hour: at 18:30 UTC,
        /// hour 20 gives 1.5 hours and hour 6 gives 11.5 hours.
        /// </summary>
        public static float GetExpirationDurationForUtcHour(int hour)
        {
            var now = DateTime.UtcNow;
            var next = now.Date.AddHours(hour);
            if (next <= now)
            {
                next = next.AddDays(1);
            }

            return (float)(next - now).TotalSeconds;
        }

        /// <summary>
        /// Now as Unix seconds (UTC).
        /// </summary>
        public static int GetTimeStampUTCForNow()
        {
            return (int)DateTimeHelper.ToEpochTimeInSeconds(DateTime.UtcNow);
        }
    }
}
