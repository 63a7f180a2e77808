// Stand-in for PlayFab.PlayFabSettings (PlayFab SDK): the title id and the device id that logins
// send.
using UnityEngine;

namespace PlayFab
{
    /// <summary>
    /// The SDK's settings that the game reads.
    /// </summary>
    public static class PlayFabSettings
    {
        public static string TitleId = "STANDIN";

        public static string DeviceUniqueIdentifier
        {
            get { return SystemInfo.deviceUniqueIdentifier; }
        }
    }
}
