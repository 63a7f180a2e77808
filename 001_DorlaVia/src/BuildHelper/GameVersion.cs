using System.Text;
using UnityEngine;

namespace DorlaVia.BuildHelper
{
    /// <summary>
    /// The game's version for display and analytics: major.minor.patch from the application's
    /// version, and the build number set on this asset as the fourth part.
    /// </summary>
    [CreateAssetMenu(fileName = "GameVersion", menuName = "DorlaVia/Game Version")]
    public class GameVersion : ScriptableObject
    {
        [Tooltip("The fourth part of the version.")]
        public int BuildNumber;

        /// <summary>
        /// The first parts of the version after the prefix; the last part is padded with zeros to
        /// the length of padding. For 1.2.3 build 45: (4, "v_", "0002") gives "v_1.2.3.0045" and
        /// (3, "", "003") gives "1.2.003".
        /// </summary>
        public string GetString(int parts, string prefix, string padding)
        {
            var numbers = new int[4];
            var appParts = Application.version.Split('.');
            for (var i = 0; i < 3 && i < appParts.Length; i++)
            {
                int.TryParse(appParts[i], out numbers[i]);
            }

            numbers[3] = BuildNumber;

            var builder = new StringBuilder(prefix);
            for (var i = 0; i < parts && i < numbers.Length; i++)
            {
                if (i > 0)
                {
                    builder.Append('.');
                }

                var isLast = i == parts - 1 || i == numbers.Length - 1;
                builder.Append(isLast && !string.IsNullOrEmpty(padding)
                    ? numbers[i].ToString().PadLeft(padding.Length, '0')
                    : numbers[i].ToString());
            }

            return builder.ToString();
        }
    }
}
