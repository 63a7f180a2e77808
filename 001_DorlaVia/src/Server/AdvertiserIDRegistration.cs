/*
 * Sends the device's advertising identifier to a server once per install, after login. Awake finds
 * a sibling component implementing IRegisterAAIDInterface, and Start checks a PlayerPrefs flag,
 * then either proceeds at once or waits for the login signal. OnLoggedIn asks Unity for the
 * identifier, and OnAAIDReceive forwards it with LinkAAID. Only a successful result stores the
 * flag, so a failed attempt is retried on a later Start.
 */
using System;
using UnityEngine;

namespace DorlaVia.Server
{
    public class AdvertiserIDRegistration: MonoBehaviour
    {
        private static readonly string RegistrationSaveName = "AAID_reg_done";

        private IRegisterAAIDInterface _server;
        
        private void Awake()
        {
            _server = GetComponent<IRegisterAAIDInterface>();
        }

        private void Start()
        {
            // 0, the default when the key is absent, means not yet registered.
            int registered = PlayerPrefs.GetInt(RegistrationSaveName, 0);
            if (_server == null)
            {
                Debug.LogErrorFormat("[AdvertiserIDRegistration] Component with IRegisterAAIDInterface not found!");
                return;
            }
            
            if (registered == 0)
            {
                if (_server.IsLoggedIn)
                {
                    OnLoggedIn();
                }
                else
                {
                    Debug.LogWarning("[AdvertiserIDRegistration] Waiting for server login");
                    _server.SignalOnLoginSuccess.AddListener(OnLoggedIn);
                }
            }
            else
            {
                Debug.Log("[AdvertiserIDRegistration] AAID already registred");
            }
        }

        private void OnLoggedIn()
        {
            Debug.Log("[AdvertiserIDRegistration] Server logged in");
            // Unsubscribing keeps later login signals from repeating the request.
            _server.SignalOnLoginSuccess.RemoveListener(OnLoggedIn);
            
            Application.RequestAdvertisingIdentifierAsync(OnAAIDReceive);
        }

        private void OnAAIDReceive(string advertisingId, bool trackingEnabled, string error)
        {
            Debug.LogFormat("[AdvertiserIDRegistration] - ID: {0}, trackingEnabled: {1}, error: {2}", advertisingId, trackingEnabled, error);
            // An empty ID or any error ends the attempt with no server call, and the flag stays 0.
            if (!String.IsNullOrEmpty(advertisingId) && String.IsNullOrEmpty(error))
            {
                _server.LinkAAID(advertisingId, OnRegistrationResult);
            }
        }

        private void OnRegistrationResult(bool successful, string errorMessage)
        {
            if (successful)
            {
                Debug.Log("[AdvertiserIDRegistration] Custom id registered");
                // Setting the flag to 1 makes every later Start skip registration.
                PlayerPrefs.SetInt(RegistrationSaveName, 1);
            }
            else
            {
                Debug.LogWarningFormat("[AdvertiserIDRegistration] Failed to register custom id, error: {0}", errorMessage);
            }
        }
    }
}
