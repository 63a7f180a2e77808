/*
 * Server login contract, extended with registering for push notifications by a string token ID.
 */
using strange.extensions.signal.impl;
using DorlaVia.Server;

namespace DorlaVia.Notifications.Push
{
    public interface IRegisterForPushNotifications : IServerLoginInterface
    {
        void RegisterForPushNotifications( string tokenID );
    }
}
