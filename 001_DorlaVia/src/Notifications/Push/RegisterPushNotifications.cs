using UnityEngine;

namespace DorlaVia.Notifications.Push
{
    /// <summary>
    /// PUSH NOTIFICCATIONS
    /// 1) Server must be registered first (point of client logged in does not mean registered to server)
    /// => SignalOnLoginSuccess dispatched on server IsLoggedIn that registers for Push Notification after it
    /// 2) Token received can be received after delay
    /// => After log in, check local for token, if not available, register to event
    /// </summary>
    public class RegisterPushNotifications : MonoBehaviour
    {
        private IRegisterForPushNotifications _server;

        private void Awake()
        {
            // Requires a component implementing IRegisterForPushNotifications on the same object.
            // It is fetched in Awake so it is there for Start.
            _server = GetComponent<IRegisterForPushNotifications>();
        }

        private void Start()
        {
            InitializeRegistration();
        }

        private void InitializeRegistration()
        {
            Debug.Log("[RegisterPushNotifications] Initializing...");
            // Already logged in means the login signal may not come again, so registration starts
            // at once.
            if (_server.IsLoggedIn)
            {
                OnServerLoggedIn();
            }
            else
            {
                _server.SignalOnLoginSuccess.AddListener(OnServerLoggedIn);
            }
        }

        private void OnServerLoggedIn()
        {
            Debug.Log("[RegisterPushNotifications] ...server logged in, waiting for token id");
            // Removed so a later login signal cannot register twice; harmless when it was never
            // added.
            _server.SignalOnLoginSuccess.RemoveListener(OnServerLoggedIn);
            Notifications.NotificationsManager.RegisterPushNotificationsWhenReady(_server.RegisterForPushNotifications);
            // After handing the server's method over, this component has nothing more to do.
            _server = null;
        }
    }
}
