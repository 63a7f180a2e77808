/*
 * Schedules the opened-chest notification for the moment the running chest-opening timer expires.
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
    [CreateAssetMenu(fileName = "OpenedChestNotificationPreset", menuName = "DorlaVia/Notifications/Opened Chest Preset")]
    public class OpenedChestNotificationPreset : LocalNotificationPreset
    {
        public string ChestOpeningTimerID;
        
        public override ScheduleSetup? OnRescheduleRequest(out IDictionary<string, string> options)
        {          
            options = null;
            
            // Shares ChestOpeningNotifEnabled with the no-chest-opening reminder; this rule needs
            // the timer running, that one needs it absent.
            if (ApplicationData.ChestOpeningNotifEnabled && !string.IsNullOrEmpty(ChestOpeningTimerID)) {
              
                var runningTimer = Singleton<TimerManager>.Instance.tm.GetRunningTimerInfo(ChestOpeningTimerID);
                
                return runningTimer != null ? (ScheduleSetup?) new ScheduleSetup(Singleton<TimerManager>.Instance.tm.GetTimerExpirationDuration(runningTimer)) : null;
            }
            
            return null;
        }
    }
}
