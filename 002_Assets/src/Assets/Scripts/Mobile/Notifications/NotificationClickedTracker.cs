/*
 * Logs the tracking ID of a clicked local notification to Firebase once, then unregisters and
 * removes itself.
 */
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Notifications;
using UnityEngine;

namespace Assets.Scripts.Mobile.Notifications
{
    [RequireComponent(typeof(NotificationsManager))]
    public class NotificationClickedTracker : MonoBehaviour
    {
        private void Start()
        {
            NotificationsManager.RegisterOnClickedNotificationWhenReady(OnNotificationClicked);
        }

        /// <summary>
        /// Clicks on presets with an empty TrackingID are ignored and keep the handler registered;
        /// the first tracked click unregisters it and destroys this component.
        /// </summary>
        private void OnNotificationClicked(LocalNotificationPreset notificationPreset)
        {
            if (!string.IsNullOrEmpty(notificationPreset.TrackingID))
            {
                FirebaseManager.LogNotificationClicked(notificationPreset.TrackingID);
                NotificationsManager.UnRegisterOnClickedNotificationWhenReady();
                Destroy(this);
            }
        }
    }
}
