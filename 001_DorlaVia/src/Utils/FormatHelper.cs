using System.Globalization;

namespace DorlaVia.Utils
{
    /// <summary>
    /// Number formats shown in the UI.
    /// </summary>
    public static class FormatHelper
    {
        /// <summary>
        /// Shortens large amounts: 9999 stays "9999", 12345 gives "12.3K", 2500000 gives "2.5M".
        /// </summary>
        public static string FormatLargeNumber(long number)
        {
            var abs = number < 0 ? -number : number;

            if (abs < 10000)
            {
                return number.ToString(CultureInfo.InvariantCulture);
            }

            if (abs < 1000000)
            {
                return Shorten(number / 1000d, "K");
            }

            if (abs < 1000000000)
            {
                return Shorten(number / 1000000d, "M");
            }

            return Shorten(number / 1000000000d, "B");
        }

        private static string Shorten(double value, string suffix)
        {
            // One decimal, cut rather than rounded, so 9999.99K never shows as "10000K".
            var truncated = System.Math.Truncate(value * 10d) / 10d;
            return truncated.ToString("0.#", CultureInfo.InvariantCulture) + suffix;
        }
    }
}
