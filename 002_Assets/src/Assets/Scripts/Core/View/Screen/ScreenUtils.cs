using System;

namespace Assets.Scripts.Core.View.Screen
{
    /// <summary>
    /// Converts between ScreenID values and the screen names that the screen manager uses.
    /// </summary>
    public static class ScreenUtils
    {
        public static string ToStringID(this ScreenID screenID)
        {
            return screenID.ToString();
        }

        /// <summary>
        /// Undefined for a null, empty or unknown name.
        /// </summary>
        public static ScreenID ScreenIDToEnum(string screenID)
        {
            if (string.IsNullOrEmpty(screenID) || !Enum.IsDefined(typeof(ScreenID), screenID))
            {
                return ScreenID.Undefined;
            }

            return (ScreenID)Enum.Parse(typeof(ScreenID), screenID);
        }
    }
}
