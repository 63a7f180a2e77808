/*
 * Implements the AAID, push-registration and login interfaces on top of the PlayFab client API.
 * Linking and push registration call PlayFab directly. Login state and the login signal are
 * forwarded to another IServerLoginInterface component on the same GameObject, which Awake finds.
 * LinkAAID keeps its caller's callback in a field until PlayFab answers, while push registration
 * results are only logged.
 */
using System;
using DorlaVia;
using DorlaVia.Notifications.Push;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using strange.extensions.signal.impl;

namespace DorlaVia.Server.Playfab
{
    public class PlayfabManagerExtensions: MonoBehaviour, IRegisterAAIDInterface, IRegisterForPushNotifications, IServerLoginInterface
    {
        /// <summary>
        /// Holds one pending callback. A second LinkAAID before the reply replaces it, and the
        /// first reply to arrive goes to whichever callback is stored at that moment.
        /// </summary>
        private Action<bool, string> _resultCallback;

        protected IServerLoginInterface _serverLoginInterface;

        public void LinkAAID(string aaid, Action<bool, string> resultCallback)
        {
            _resultCallback = resultCallback;
            var request = new LinkCustomIDRequest
            {
                CustomId = aaid
            };		
            PlayFabClientAPI.LinkCustomID(request, OnLinkResult, OnLinkError);
        }

        private void OnLinkResult(LinkCustomIDResult result)
        {
            // The callback is cleared after use, so each stored callback is called at most once.
            if (_resultCallback != null)
            {
                _resultCallback(true, null);
                _resultCallback = null;
            }
        }

        private void OnLinkError(PlayFabError error)
        {
            if (_resultCallback != null)
            {
                _resultCallback(false, error.ErrorMessage);
                _resultCallback = null;
            }
        }

        private void Awake()
        {
            var interfaces = GetComponents<IServerLoginInterface>();
            foreach(var inter in interfaces)
            {
                // This component implements IServerLoginInterface itself, so it is skipped;
                // forwarding to itself would make IsLoggedIn call itself endlessly.
                if (!ReferenceEquals(inter, this))
                {
                    _serverLoginInterface = inter;
                    break;
                }
            }
            if (_serverLoginInterface == null)
            {
                 Debug.Log("[PlayfabManagerExtensions] IServerLoginInterface not found!");    
            }
        }

        public bool IsLoggedIn
        {
            get
            {
                if (_serverLoginInterface == null)
                {
                    Debug.Log("[PlayfabManagerExtensions] IServerLoginInterface not found!");
                    return false;
                }
                return _serverLoginInterface.IsLoggedIn;
            }
        }
        public Signal SignalOnLoginSuccess
        {
            get
            {
                if (_serverLoginInterface == null)
                {
                    Debug.Log("[PlayfabManagerExtensions] IServerLoginInterface not found!");
                    // Callers receive null when no login component was found, so they need to
                    // check the result before subscribing.
                    return null;
                }
                return _serverLoginInterface.SignalOnLoginSuccess;
            }
        }

        public void RegisterForPushNotifications(string tokenID)
        {
            Debug.Log("[PlayFab] Sending Push Notification Registration request");
            var request = new AndroidDevicePushNotificationRegistrationRequest
            {
                DeviceToken = tokenID
            };
            // Only the Android registration request is sent. Success and failure are only logged
            // and are not reported back to the caller.
            PlayFabClientAPI.AndroidDevicePushNotificationRegistration(request, OnPfAndroidReg, OnPfFail);
        }
        private void OnPfAndroidReg(AndroidDevicePushNotificationRegistrationResult result)
        {
            Debug.Log("[PlayFab] Push Notification Registration Successful");
        }
        private void OnPfFail(PlayFabError error)
        {
            Debug.Log("[PlayFab] api error: " + error.GenerateErrorReport());
        }
    }
}
