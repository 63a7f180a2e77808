/*
 * Schedules the free chest notification to fire when the running timer named by
 * FreeChestFirstTimerID expires. Nothing is scheduled when the setting is off, the ID is empty, or
 * the timer manager has no running timer with that ID.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Data.GlobalData;
using DorlaVia.Notifications;
using DorlaVia.Timer;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Mobile.Notifications
{
    [CreateAssetMenu(fileName = "FreeChestNotificationPreset", menuName = "DorlaVia/Notifications/Free Chest Preset")]
    public class FreeChestNotificationPreset : LocalNotificationPreset
    {
        public string FreeChestFirstTimerID;
        
        public override ScheduleSetup? OnRescheduleRequest(out IDictionary<string, string> options)
        {
            ScheduleSetup? scheduleSetup = null; 

            if (ApplicationData.FreeChestNotifEnabled && !string.IsNullOrEmpty(FreeChestFirstTimerID)) {

                var timerInfo = Singleton<TimerManager>.Instance.tm.GetRunningTimerInfo(FreeChestFirstTimerID);
                if (timerInfo != null) {
                    // The delay is the timer manager's remaining time for that running timer.
                    scheduleSetup = new ScheduleSetup(Singleton<TimerManager>.Instance.tm.GetTimerExpirationDuration(timerInfo));
                }
            }
            options = null;
            return scheduleSetup;
        }



    }
}
