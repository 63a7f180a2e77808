using System.Collections.Generic;
using UnityEngine;

namespace DorlaVia.Notifications
{
    /// <summary>
    /// A local notification with a fixed schedule, set on the asset.
    /// </summary>
    [CreateAssetMenu(fileName = "LocalAutoNotificationPreset", menuName = "DorlaVia/Notifications/Auto Notification Preset")]
    public class LocalAutoNotificationPreset : LocalNotificationPreset
    {
        public ScheduleSetup ScheduleSetup;

        public override ScheduleSetup? OnRescheduleRequest(out IDictionary<string, string> options)
        {
            options = null;
            return ScheduleSetup;
        }
    }
}
