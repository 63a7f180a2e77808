/*
 * Scheduling rule for the daily reward notification: when this notification is enabled and the
 * daily rewards timer is stopped, it schedules a notification for one day after the stored
 * reward-opened tick count.
 */
using System;
using System.Collections.Generic;
using static Assets.Scripts.Core.Game;
using DorlaVia.Notifications;
using DorlaVia.Timer;
using DorlaVia.Utils;
using UnityEngine;


namespace Assets.Scripts.Mobile.Notifications
{
    [CreateAssetMenu(fileName = "DailyRewardNotificationPreset", menuName = "DorlaVia/Notifications/Daily Reward Preset")]
    public class DailyRewardNotificationPreset : LocalNotificationPreset
    {
        /// <summary>
        /// Backed by application data, and every assignment also saves the data store.
        /// </summary>
        public static long DailyRewardOpenedTicks
        {
            get { return Data.GlobalData.ApplicationData.DailyRewardOpenedTicks;}
            set
            {
                Data.GlobalData.ApplicationData.DailyRewardOpenedTicks = value;
                Data.GlobalData.ApplicationDS.Save();
            }
        }
        public override ScheduleSetup? OnRescheduleRequest(out IDictionary<string, string> options)
        {
            ScheduleSetup? scheduleSetup = null;
           
            if (Data.GlobalData.ApplicationData.DailyRewNotifEnabled)
            {
                TimerController dailyTimer = DailyRewardsMgr.DailyTimer;
                if (dailyTimer.State == TimerController.TimerState.Stopped)
                {
                    // Zero means no opening time is stored, so the current time becomes the start
                    // and the notification lands a full day from now.
                    if (DailyRewardOpenedTicks == 0)
                    {
                        DailyRewardOpenedTicks = Singleton<TimerManager>.Instance.tm.GetCurrentTicks();
                        Data.GlobalData.ApplicationDS.Save();
                    }

                    // Delay = opened + one day − now, converted to seconds. For example, opened
                    // six hours ago gives 18 hours, which is 64800 seconds; more than a day after
                    // opening the value is negative.
                    scheduleSetup = new ScheduleSetup(TimeSpan.FromTicks(DailyRewardOpenedTicks + TimeSpan.TicksPerDay - Singleton<TimerManager>.Instance.tm.GetCurrentTicks()).TotalSeconds);
                }
            }
            

            options = null;
            
            return scheduleSetup;
            
        }

      
    }
}
