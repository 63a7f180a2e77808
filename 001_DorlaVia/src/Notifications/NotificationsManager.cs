/*
 * Schedules and cancels local notifications described by LocalNotificationPreset objects through
 * the UTNotifications Manager, and passes push tokens and clicked notifications on to callers.
 * Awake subscribes to the Manager's events and initializes it. Once initialized, all pending
 * notifications are cancelled and OnGameStart presets are rescheduled, while pausing and resuming
 * the app schedule and cancel OnSwitchToBackground presets. Each preset picks its own timing
 * through OnRescheduleRequest, and its UniqueID is the notification id used for both scheduling
 * and cancelling. The push token and both callbacks are static, so a callback fires once both it
 * and its data are present, in either order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UTNotifications;

namespace DorlaVia.Notifications
{
    public class NotificationsManager : DorlaVia.Utils.Singleton<NotificationsManager>
    {
        /// <summary>
        /// Checked only in Awake; turning it off later does not unsubscribe from or stop the
        /// Manager.
        /// </summary>
        public bool Enabled = true;
        public bool RegisterForPush = true;

        public LocalNotificationPreset[] NotificationPresets;
        /// <summary>
        /// Last clicked notification; it is kept after the click callback fires, so a callback
        /// registered later still receives it.
        /// </summary>
        public ReceivedNotification ClickedNotification;
        public IList<ReceivedNotification> ReceivedNotifications;

        /// <summary>
        /// Static, so a token or a callback can be stored before the other one arrives.
        /// </summary>
        private static string _pushToken;
        private static Action<string> _onPushTokenReceivedCallback;
        private static Action<LocalNotificationPreset> _onClickedNotificationCallback;
        
        protected override void Awake()
        {
            base.Awake();
            if (Enabled)
            {
                var manager = Manager.Instance;
                manager.OnNotificationClicked += OnNotificationClicked;
                manager.OnNotificationsReceived += OnReceivedNotifications;
                manager.OnInitialized += OnInitialized;

                if (RegisterForPush)
                {
                    manager.OnSendRegistrationId += OnRegistrationIdReceived;
                }

                // Called after subscribing, so the handlers are attached before the Manager can
                // raise its events.
                manager.Initialize(true, 0, false); 
            }
        }

        public void OnApplicationPause(bool paused)
        {
            // Going to background schedules OnSwitchToBackground presets, and coming back cancels
            // them, so they can only fire while the app is away.
            if (paused)
                RescheduleNotifications(ScheduleModes.OnSwitchToBackground);
            else
                CancelNotificationInMode(ScheduleModes.OnSwitchToBackground);
        }

        /// <summary>
        /// Register for push notifications and wait for token to receive
        /// </summary>
        /// <param name="onPushTokenReceived"></param>
        public static void RegisterPushNotificationsWhenReady(Action<string> onPushTokenReceived)
        {
            Debug.Log("[NotificationsManager] Register Push Notifications callback");
            // Replaces any previous callback. If a token is already stored the callback runs right
            // away, otherwise OnRegistrationIdReceived runs it later. It is not cleared after
            // running, so each new registration id calls it again.
            _onPushTokenReceivedCallback = onPushTokenReceived;
            CheckPushRegistrationReadiness();
        }

        /// <summary>
        /// Wait for clicked notification when it's available
        /// </summary>
        /// <param name="onClickedNotification"></param>
        public static void RegisterOnClickedNotificationWhenReady(Action<LocalNotificationPreset> onClickedNotification)
        {
            Debug.Log("[NotificationsManager] Register OnClickedNotification callback");
            // Runs at most once: it is cleared after it fires for a clicked notification whose id
            // matches a preset, and a click already stored can fire it immediately.
            _onClickedNotificationCallback = onClickedNotification;
            CheckClickedNotification();
        }

        public static void UnRegisterOnClickedNotificationWhenReady()
        {
            _onClickedNotificationCallback = null;
        }

        public LocalNotificationPreset GetNotificationPresetByID(int uniqueID)
        {
            // Linear search that returns the first match, so with duplicate ids the earliest
            // preset wins; null elements are skipped.
            for (var i = 0; i < NotificationPresets.Length; i++)
            {
                var preset = NotificationPresets[i];
                if (preset != null && preset.UniqueID == uniqueID)
                {
                    return preset;
                }
            }

            return null;
        }

        public void RescheduleNotifications(ScheduleModes mode)
        {
            if (NotificationPresets != null)
            {
                Debug.LogFormat("[NotificationsManager] Rescheduling notifications in mode {0} ...", mode.ToString());

                for (var i = 0; i < NotificationPresets.Length; i++)
                {
                    var preset = NotificationPresets[i];
                    if (preset != null)
                    {
                        if (preset.ScheduleMode != mode)
                        {
                            Debug.LogFormat("[NotificationsManager] Notification with id {0}, title: {1} will NOT reschedule (different mode)", preset.UniqueID, preset.TitleTerm.ToString());
                            continue;
                        }
                        IDictionary<string, string> options;
                        // The preset decides whether and when to fire. A null result skips it;
                        // otherwise the schedule and the options the preset filled go to
                        // ScheduleNotification.
                        var schedule = preset.OnRescheduleRequest(out options);
                        if (!schedule.HasValue)
                        {
                            Debug.LogFormat("[NotificationsManager] Notification with id {0}, title: {1} will NOT reschedule (preset decision)", preset.UniqueID, preset.TitleTerm.ToString());
                        }
                        else
                        {
                            Debug.LogFormat("[NotificationsManager] Notification with id {0}, title: {1} will {2}", preset.UniqueID, preset.TitleTerm.ToString(), schedule.Value.PrintSchedule());
                        }

                        if ((schedule.HasValue) && (preset.ScheduleMode == mode))
                        {
                            ScheduleNotification(preset, schedule.Value, options);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each scheduling overload does nothing when the Manager instance is missing. Title and
        /// text come from the preset's terms, and UniqueID becomes the notification id that
        /// CancelNotificationInMode later cancels.
        /// </summary>
        public void ScheduleNotification(LocalNotificationPreset preset, int triggerInSeconds, IDictionary<string, string> options = null)
        {
            if (Manager.Instance != null)
            {
                Manager.Instance.ScheduleNotification(
                    triggerInSeconds,
                    preset.TitleTerm.ToString(),
                    preset.TextTerm.ToString(),
                    preset.UniqueID,
                    options,
                    preset.NotificationProfile,
                    -1,
                    null);
            }
        }

        public void ScheduleNotification(LocalNotificationPreset preset, DateTime triggerDateTime, IDictionary<string, string> options = null)
        {
            if (Manager.Instance != null)
            {
                Manager.Instance.ScheduleNotification(
                    triggerDateTime,
                    preset.TitleTerm.ToString(),
                    preset.TextTerm.ToString(),
                    preset.UniqueID,
                    options,
                    preset.NotificationProfile,
                    -1,
                    null);
            }
        }

        public void ScheduleNotificationRepeating(LocalNotificationPreset preset, int triggerInSeconds, int intervalSeconds, IDictionary<string, string> options = null)
        {
            if (Manager.Instance != null)
            {
                Manager.Instance.ScheduleNotificationRepeating(
                    triggerInSeconds,
                    intervalSeconds,
                    preset.TitleTerm.ToString(),
                    preset.TextTerm.ToString(),
                    preset.UniqueID,
                    options,
                    preset.NotificationProfile,
                    -1,
                    null);
            }
        }

        public void ScheduleNotificationRepeating(LocalNotificationPreset preset, DateTime firstTriggerDateTime, int intervalSeconds, IDictionary<string, string> options = null)
        {
            if (Manager.Instance != null)
            {
                Manager.Instance.ScheduleNotificationRepeating(
                    firstTriggerDateTime,
                    intervalSeconds,
                    preset.TitleTerm.ToString(),
                    preset.TextTerm.ToString(),
                    preset.UniqueID,
                    options,
                    preset.NotificationProfile,
                    -1,
                    null);
            }
        }

        /// <summary>
        /// Uses the preset's own ScheduleSetup and dispatches on its Type: DateTime variants use
        /// FirstTrigger, seconds variants use FirstTriggerInSeconds, and repeating variants add
        /// IntervalSeconds.
        /// </summary>
        public void ScheduleNotification(LocalAutoNotificationPreset autoPreset, IDictionary<string, string> options = null)
        {
            if (Manager.Instance != null)
            {
                switch (autoPreset.ScheduleSetup.Type)
                {
                    case ScheduleTypes.SingleAfterSeconds:
                        ScheduleNotification(autoPreset, autoPreset.ScheduleSetup.FirstTriggerInSeconds, options);
                        break;
                    case ScheduleTypes.SingleByDateTime:
                        ScheduleNotification(autoPreset, autoPreset.ScheduleSetup.FirstTrigger, options);
                        break;
                    case ScheduleTypes.RepeatingAfterSeconds:
                        ScheduleNotificationRepeating(autoPreset, autoPreset.ScheduleSetup.FirstTriggerInSeconds, autoPreset.ScheduleSetup.IntervalSeconds, options);
                        break;
                    case ScheduleTypes.RepeatingByDateTime:
                        ScheduleNotificationRepeating(autoPreset, autoPreset.ScheduleSetup.FirstTrigger, autoPreset.ScheduleSetup.IntervalSeconds, options);
                        break;
                    default:
                        // An unrecognised Type throws, but only when the Manager exists; with no
                        // Manager nothing is checked.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Same dispatch as the auto preset overload, with the schedule supplied separately from
        /// the preset.
        /// </summary>
        public void ScheduleNotification(LocalNotificationPreset preset, ScheduleSetup scheduleSetup, IDictionary<string, string> options = null)
        {
            if (Manager.Instance != null)
            {
                switch (scheduleSetup.Type)
                {
                    case ScheduleTypes.SingleAfterSeconds:
                        ScheduleNotification(preset, scheduleSetup.FirstTriggerInSeconds, options);
                        break;
                    case ScheduleTypes.SingleByDateTime:
                        ScheduleNotification(preset, scheduleSetup.FirstTrigger, options);
                        break;
                    case ScheduleTypes.RepeatingAfterSeconds:
                        ScheduleNotificationRepeating(preset, scheduleSetup.FirstTriggerInSeconds, scheduleSetup.IntervalSeconds, options);
                        break;
                    case ScheduleTypes.RepeatingByDateTime:
                        ScheduleNotificationRepeating(preset, scheduleSetup.FirstTrigger, scheduleSetup.IntervalSeconds, options);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Returns null when there is nothing to report, the full report when any id repeats, or
        /// only the empty-element text when null elements are the sole problem. Ids 5, 7, 5, 5 on
        /// presets A, B, C, D give the single line "duplicate ID 5: A, C, D"; at C and D the id is
        /// already listed, so it is not reported again.
        /// </summary>
        public string CheckIdDuplicity()
        {
            if ((NotificationPresets == null) || (NotificationPresets.Length == 0))
            {
                return null;
            }

            bool hasNull = false;
            var sb = new StringBuilder();
            sb.Append("ID duplication found! This will cause notification override.");
            var allDuplicateIds = new List<int>();
            for (var i = 0; i < NotificationPresets.Length; i++)
            {
                var preset = NotificationPresets[i];
                if (preset == null)
                {
                    // Each null adds a line, but these lines appear only inside the duplicate
                    // report; without duplicates a single short message is returned instead.
                    sb.Append("\nEmpty array element");
                    hasNull = true;
                    continue;
                }

                if (allDuplicateIds.Contains(preset.UniqueID))
                {
                    continue;
                }

                int duplicates = 0;
                // Only later elements are scanned, since earlier pairs were already compared from
                // the other side.
                for (var j = i + 1; j < NotificationPresets.Length; j++)
                {
                    var checkPreset = NotificationPresets[j];
                    if (checkPreset == null)
                    {
                        continue;
                    }
                    if (preset.UniqueID == checkPreset.UniqueID)
                    {
                        // The heading with the first preset's name is written once per id, before
                        // the first matching name.
                        if (duplicates == 0)
                        {
                            allDuplicateIds.Add(preset.UniqueID);
                            sb.AppendFormat("\nduplicate ID {0}: {1}", preset.UniqueID, preset.name);
                        }
                        sb.AppendFormat(", {0}", checkPreset.name);
                        duplicates++;
                    }
                }
            }

            if (allDuplicateIds.Count > 0)
            {
                return sb.ToString();
            }
            else if (hasNull)
            {
                return "Empty array element";
            }

            return null;
        }

        public void CancelNotificationInMode(ScheduleModes mode)
        {
            // Cancels, by UniqueID, every preset in the given mode, whether or not it was
            // scheduled.
            if ((NotificationPresets != null) && (Manager.Instance != null))
            {
                Debug.LogFormat("[NotificationsManager] Canceling notifications in mode {0}", mode.ToString());
                for (var i = 0; i < NotificationPresets.Length; i++)
                {
                    var preset = NotificationPresets[i];
                    if (preset != null && preset.ScheduleMode == mode)
                    {
                        Manager.Instance.CancelNotification(preset.UniqueID);
                    }
                }
            }
        }

        private void OnInitialized()
        {
            Debug.Log("[NotificationsManager] Initialized");
            Debug.Log("[NotificationsManager] Canceling all notifications");
            // Pending notifications from earlier runs are removed first, so what remains comes
            // only from scheduling done after this point.
            Manager.Instance.CancelAllNotifications();
            RescheduleNotifications(ScheduleModes.OnGameStart);
        }

        private void OnNotificationClicked(ReceivedNotification receivedNotification)
        {
            ClickedNotification = receivedNotification;
            Debug.LogFormat("[NotificationsManager] Notification was Clicked. ({0}: {1})", ClickedNotification.title, ClickedNotification.text);
            // Tries the registered click callback at once; if none is registered yet, the click
            // waits in ClickedNotification.
            CheckClickedNotification();
        }

        private void OnReceivedNotifications(IList<ReceivedNotification> receivedNotifications)
        {
            // Replaces the whole list each time the event fires; earlier entries are not kept.
            ReceivedNotifications = receivedNotifications;
        }

        private void OnRegistrationIdReceived(string providerName, string registrationId)
        {
            // Keeps only the latest registration id, then calls the push callback if one is
            // already registered.
            _pushToken = registrationId;
            CheckPushRegistrationReadiness();
        }

        private static void CheckPushRegistrationReadiness()
        {
            // Fires only when both a callback and a token exist; whichever of
            // RegisterPushNotificationsWhenReady or OnRegistrationIdReceived runs second triggers
            // the call.
            if (_onPushTokenReceivedCallback != null && _pushToken != null)
            {
                Debug.Log("[NotificationsManager] Push Notification Token ready and server is ready for registration - calling");
                _onPushTokenReceivedCallback(_pushToken);
            }
        }

        private static void CheckClickedNotification()
        {
            // Needs a callback, a live singleton instance and a stored click. The click's id is
            // mapped to a preset; if no preset has that id, nothing is called and the callback
            // stays registered.
            if (_onClickedNotificationCallback != null && Instance != null && Instance.ClickedNotification  != null)
            {
                var preset = Instance.GetNotificationPresetByID(Instance.ClickedNotification.id);
                if (preset != null)
                {
                    _onClickedNotificationCallback(preset);
                    _onClickedNotificationCallback = null;
                }
            }
        }
    }
}
