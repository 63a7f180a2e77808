using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

namespace DorlaVia.Notifications
{
    /// <summary>
    /// A local notification that the NotificationsManager schedules: its ID, texts and profile,
    /// when it is considered (ScheduleMode), and, through OnRescheduleRequest, whether and when it
    /// fires, decided from the game's state at that moment.
    /// </summary>
    public abstract class LocalNotificationPreset : ScriptableObject
    {
        [Tooltip("The notification's ID; a later notification with the same ID replaces it.")]
        public int UniqueID;
        public LocalizedString TitleTerm;
        public LocalizedString TextTerm;
        public ScheduleModes ScheduleMode;
        public string NotificationProfile;
        [Tooltip("Sent to analytics when the player opens the game from this notification.")]
        public string TrackingID;

        /// <summary>
        /// The schedule of the notification, or null when it is not to be scheduled now.
        /// </summary>
        public abstract ScheduleSetup? OnRescheduleRequest(out IDictionary<string, string> options);
    }
}
