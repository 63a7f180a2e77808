// Stand-in for UTNotifications (local and push notifications): Manager.Instance keeps the scheduled
// notifications in a list (logged; cancel removes them) and logs the push registration id. The
// OS's part is played by the stand-in-only calls: StandInSendRegistrationId, StandInClickNotification.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    /// <summary>
    /// A notification as it reaches the game (e.g. clicked by the player).
    /// </summary>
    public class ReceivedNotification
    {
        public ReceivedNotification(string title, string text, int id)
        {
            this.title = title;
            this.text = text;
            this.id = id;
        }

        public readonly string title;
        public readonly string text;
        public readonly int id;
    }

    /// <summary>
    /// A button of a notification.
    /// </summary>
    public class Button
    {
    }

    /// <summary>
    /// Stand-in only: a notification waiting in the OS's schedule.
    /// </summary>
    public class ScheduledNotification
    {
        public int Id;
        public string Title;
        public string Text;
        public DateTime TriggerDateTime;
    }

    /// <summary>
    /// The notifications manager of the platform.
    /// </summary>
    public class Manager : MonoBehaviour
    {
        public delegate void OnNotificationClickHandler(ReceivedNotification notification);

        public delegate void OnNotificationsReceivedHandler(IList<ReceivedNotification> receivedNotifications);

        public delegate void OnSendRegistrationIdHandler(string providerName, string registrationId);

        private static Manager _instance;

        private readonly List<ScheduledNotification> _scheduled = new List<ScheduledNotification>();

        public event OnNotificationClickHandler OnNotificationClicked;
        public event OnNotificationsReceivedHandler OnNotificationsReceived;
        public event OnSendRegistrationIdHandler OnSendRegistrationId;
        public event Action OnInitialized;

        public static Manager Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("UTNotificationsManager");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<Manager>();
                }
                return _instance;
            }
        }

        /// <summary>Stand-in only: the notifications scheduled and not cancelled, in order.</summary>
        public IList<ScheduledNotification> ScheduledNotifications { get { return _scheduled.AsReadOnly(); } }

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
        {
            Debug.LogFormat("[UTNotifications] Initialize (handle received: {0})", willHandleReceivedNotifications);
            if (OnInitialized != null)
            {
                OnInitialized();
            }
            return true;
        }

        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1, ICollection<Button> buttons = null)
        {
            ScheduleNotification(DateTime.Now.AddSeconds(triggerInSeconds), title, text, id, userData, notificationProfile, badgeNumber, buttons);
        }

        public void ScheduleNotification(DateTime triggerDateTime, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1, ICollection<Button> buttons = null)
        {
            Schedule(triggerDateTime, 0, title, text, id);
        }

        public void ScheduleNotificationRepeating(int firstTriggerInSeconds, int intervalSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1, ICollection<Button> buttons = null)
        {
            ScheduleNotificationRepeating(DateTime.Now.AddSeconds(firstTriggerInSeconds), intervalSeconds, title, text, id, userData, notificationProfile, badgeNumber, buttons);
        }

        public void ScheduleNotificationRepeating(DateTime firstTriggerDateTime, int intervalSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1, ICollection<Button> buttons = null)
        {
            Schedule(firstTriggerDateTime, intervalSeconds, title, text, id);
        }

        public void CancelNotification(int id)
        {
            Debug.LogFormat("[UTNotifications] Cancel notification {0}", id);
            _scheduled.RemoveAll(n => n.Id == id);
        }

        public void CancelAllNotifications()
        {
            Debug.Log("[UTNotifications] Cancel all notifications");
            _scheduled.Clear();
        }

        /// <summary>
        /// Stand-in only: the OS gives the push registration id; OnSendRegistrationId is raised.
        /// </summary>
        public void StandInSendRegistrationId(string providerName, string registrationId)
        {
            Debug.LogFormat("[UTNotifications] Registration id from {0}: {1}", providerName, registrationId);
            if (OnSendRegistrationId != null)
            {
                OnSendRegistrationId(providerName, registrationId);
            }
        }

        /// <summary>
        /// Stand-in only: the player clicks the notification with this id (with the title and text it
        /// was scheduled with, if it still is); OnNotificationClicked is raised.
        /// </summary>
        public void StandInClickNotification(int id)
        {
            var scheduled = _scheduled.Find(n => n.Id == id);
            var notification = scheduled != null
                ? new ReceivedNotification(scheduled.Title, scheduled.Text, id)
                : new ReceivedNotification(string.Empty, string.Empty, id);
            Debug.LogFormat("[UTNotifications] Notification {0} clicked", id);
            if (OnNotificationClicked != null)
            {
                OnNotificationClicked(notification);
            }
        }

        /// <summary>
        /// A notification with the id of a scheduled one replaces it, as on the device.
        /// </summary>
        private void Schedule(DateTime trigger, int intervalSeconds, string title, string text, int id)
        {
            _scheduled.RemoveAll(n => n.Id == id);
            _scheduled.Add(new ScheduledNotification { Id = id, Title = title, Text = text, TriggerDateTime = trigger });
            Debug.LogFormat("[UTNotifications] Scheduled notification {0} \"{1}\" / \"{2}\" at {3:u}{4}", id, title, text, trigger,
                intervalSeconds > 0 ? ", then every " + intervalSeconds + " s" : string.Empty);
        }
    }
}
