/*
 * Binds the inherited notification toggle to the saved DailyRewNotifEnabled flag, reading it for
 * the toggle state and saving application data after every change.
 */
using Assets.Scripts.Data;
using DorlaVia.Saving;
using UnityEngine;

namespace Assets.Scripts.Mobile
{
    public class DailyRewardNotificationToggle : NotificationToggle
    {
        protected override bool GetToggleState()
        {
            return GlobalData.ApplicationData.DailyRewNotifEnabled;
        }

        protected override void SetToggleState(bool state)
        {
            GlobalData.ApplicationData.DailyRewNotifEnabled = state;
            GlobalData.ApplicationDS.Save();
        }
    }
}
