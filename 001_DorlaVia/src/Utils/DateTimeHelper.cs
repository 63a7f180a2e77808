using System;
using System.Text;

namespace DorlaVia.Utils
{
    /// <summary>
    /// Durations as short texts, and conversions of dates.
    /// </summary>
    public static class DateTimeHelper
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The two highest units of the duration: "1d 5h", "3h 20m", "5m 12s", "42s".
        /// </summary>
        public static string TimeToStringHighest2(double seconds)
        {
            var parts = Split(seconds);
            var builder = new StringBuilder();
            var written = 0;

            for (var i = 0; i < parts.Length && written < 2; i++)
            {
                // Starts at the highest unit that is not zero; seconds always show.
                if (written == 0 && parts[i] == 0 && i < parts.Length - 1)
                {
                    continue;
                }

                if (written > 0)
                {
                    builder.Append(' ');
                }

                builder.Append(parts[i]).Append(Units[i]);
                written++;
            }

            return builder.ToString();
        }

        /// <summary>
        /// The units of the duration that are not zero: "1h 30m", "2h", "45s".
        /// </summary>
        public static string TimeToStringReduct(int seconds)
        {
            var parts = Split(seconds);
            var builder = new StringBuilder();

            for (var i = 0; i < parts.Length; i++)
            {
                if (parts[i] == 0)
                {
                    continue;
                }

                if (builder.Length > 0)
                {
                    builder.Append(' ');
                }

                builder.Append(parts[i]).Append(Units[i]);
            }

            return builder.Length > 0 ? builder.ToString() : "0" + Units[Units.Length - 1];
        }

        public static long ToEpochTimeInSeconds(DateTime dateTime)
        {
            return (long)(dateTime.ToUniversalTime() - Epoch).TotalSeconds;
        }

        private static readonly string[] Units = { "d", "h", "m", "s" };

        /// <summary>
        /// Days, hours, minutes and seconds of a duration (a part of a second counts as a whole
        /// one, so a countdown shows "1s" until it ends).
        /// </summary>
        private static long[] Split(double seconds)
        {
            var total = seconds > 0d ? (long)Math.Ceiling(seconds) : 0L;
            return new[] { total / 86400, total % 86400 / 3600, total % 3600 / 60, total % 60 };
        }
    }
}
