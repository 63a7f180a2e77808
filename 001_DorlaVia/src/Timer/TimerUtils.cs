using System;

namespace DorlaVia.Timer
{
    /// <summary>
    /// Time helpers of the timers (UTC).
    /// </summary>
    public static class TimerUtils
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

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
            return (int)(DateTime.UtcNow - Epoch).TotalSeconds;
        }
    }
}
