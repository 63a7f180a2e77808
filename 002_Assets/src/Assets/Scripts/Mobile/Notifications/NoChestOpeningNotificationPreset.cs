/*
 * Schedules a reminder NotificationDelayInSeconds from now when no chest-opening timer is running
 * but at least one chest slot is occupied.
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
    [CreateAssetMenu(fileName = "NoChestOpeningNotificationPreset", menuName = "DorlaVia/Notifications/No Chest Opening Preset")]
    public class NoChestOpeningNotificationPreset : LocalNotificationPreset
    {
        public string ChestOpeningTimerID;
        public int NotificationDelayInSeconds = 30;
   
        public override ScheduleSetup? OnRescheduleRequest(out IDictionary<string, string> options)
        {          
              options = null;
           
            if (ApplicationData.ChestOpeningNotifEnabled && !string.IsNullOrEmpty(ChestOpeningTimerID)) {
              
                var timerInfo = Singleton<TimerManager>.Instance.tm.GetRunningTimerInfo(ChestOpeningTimerID);
                
                // A running timer under ChestOpeningTimerID or a -1 from
                // GetIndexOfFirstOccupiedSlot (no occupied slot) gives null.
                return timerInfo == null && TruhlyData.GetIndexOfFirstOccupiedSlot()!=-1 ? new ScheduleSetup(this.NotificationDelayInSeconds) : (ScheduleSetup?) null;
            }
            
            return null;
        }
    }
}
