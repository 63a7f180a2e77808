/*
 * Schedules the notification for the moment energy would refill up to MaxEnergyNotification,
 * assuming a fixed refill time per point.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Data.GlobalData;
using DorlaVia.Notifications;
using UnityEngine;

namespace Assets.Scripts.Mobile.Notifications
{
    [CreateAssetMenu(fileName = "FoodIsFullNotificationPreset", menuName = "DorlaVia/Notifications/Food Is Full Notification Preset")]
    public class FoodIsFullNotificationPreset : LocalNotificationPreset
    {
        public int MaxEnergyNotification = 50;
        public int SecondsToRecoveryOneFood = 180;
   
        public override ScheduleSetup? OnRescheduleRequest(out IDictionary<string, string> options)
        {          
            options = null;

            // The currency value is cast to int, dropping any fraction.
            int currentenergy =(int)Currency.Instance.GetCurrency(CurrencyID.Energy);

            // Nothing is scheduled at or above the threshold, or when this notification is
            // disabled.
            if (ApplicationData.FoodIsFullgNotifEnabled && currentenergy < MaxEnergyNotification)
            {
                int fooddeficit = MaxEnergyNotification - currentenergy;
                // For example, 20 energy with the defaults gives (50 − 20) × 180 = 5400 seconds,
                // 90 minutes.
                int secondstorecoevery = fooddeficit * SecondsToRecoveryOneFood;
                return new ScheduleSetup(secondstorecoevery);
            }
            
            return null;
        }
    }
}
