using System;
using Assets.Scripts.Data;
using DorlaVia.View.Window;

namespace Assets.Scripts.RateApp
{
    /// <summary>
    /// Decides when the rate-app window is offered after a won match: never once the player rated
    /// the app or turned the offer off, and at most once a day otherwise. The time of each showing
    /// is saved with the application data.
    /// </summary>
    public static class RateAppUtils
    {
        /// <summary>
        /// Opens the rate-app window when it is due and tells whether it did.
        /// </summary>
        public static bool OpenWindowIfAppropriate()
        {
            var appData = GlobalData.ApplicationData;
            if (appData.RateAppOff || appData.RateAppComplete)
            {
                return false;
            }

            long now = DateTime.UtcNow.Ticks;
            if (appData.RateAppLastShown != 0 && now - appData.RateAppLastShown < TimeSpan.TicksPerDay)
            {
                return false;
            }

            appData.RateAppLastShown = now;
            appData.Save();
            WindowManager.Instance.OpenWindowOnRoot(WindowID.RateApp);
            return true;
        }
    }
}
