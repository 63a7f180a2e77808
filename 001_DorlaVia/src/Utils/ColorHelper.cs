using System.Globalization;
using UnityEngine;

namespace DorlaVia.Utils
{
    /// <summary>
    /// Colours from their hexadecimal texts.
    /// </summary>
    public static class ColorHelper
    {
        /// <summary>
        /// "RRGGBB" or "RRGGBBAA" (an optional leading '#') to a colour; alpha is 1 when missing.
        /// </summary>
        public static Color ConvertStringToColor(string hex)
        {
            hex = hex.TrimStart('#');
            var r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
            var g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
            var b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
            var a = hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) : (byte)255;
            return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }
    }
}
