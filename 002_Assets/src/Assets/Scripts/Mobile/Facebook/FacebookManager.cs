/*
 * Wraps the Facebook Unity SDK in a scene component that tracks one FacebookState and reports
 * changes through signals. Awake publishes the component as Instance and then either reads the
 * SDK's existing login state or starts FB.Init. When Init completes, the handler activates the
 * app, logs start and deep-link events and may log in automatically. Login requests go through the
 * private LogIn, which stores a single pending callback and sets LoggingIn until
 * OnFacebookLoggedIn moves the state to LoggedIn or back to Initialized. RequestPermissions chains
 * onto that path and, after a successful login, checks the token's granted permissions against the
 * requested list.
 */
using Facebook.Unity;
using DorlaVia.EditorUtils.EditorAttributes;
using UnityEngine;
using UnityEngine.Events;
using static Assets.Scripts.Core.Game;
using strange.extensions.signal.impl;
using System.Collections.Generic;
using System;


namespace Assets.Scripts.Mobile.Facebook
{
    public class FacebookManager : MonoBehaviour
    {
        /// <summary>
        /// Read permissions passed to the SDK by the parameterless LogIn, which also serves the
        /// automatic login after initialization.
        /// </summary>
        public List<string> RequiredPermissions;

        /// <summary>
        /// When true, OnFacebookInitialized calls LogIn as soon as the SDK finishes initializing;
        /// the already-initialized branch in Awake does not look at it.
        /// </summary>
        public bool AutoLogin;

        /// <summary>
        /// Serialized so the state shows in the Inspector but cannot be edited there; change it
        /// only through SetState so the state signal fires.
        /// </summary>
        [SerializeField, DisableInInspector]
        public FacebookState _state;

        [Header("AppInvite")] 
        public string AppLinkUrl;

        public string PreviewImageUrl;

        /// <summary>
        /// Permissions from the last RequestPermissions call, kept until OnRequestedPermissionCheck
        /// compares them with the token and clears them.
        /// </summary>
        private List<string> _requestedPermissions;

        /// <summary>
        /// Only one login callback is held; a second LogIn before the SDK answers replaces it, so
        /// the earlier caller is never called back.
        /// </summary>
        private UnityAction<bool> _loginCallback;
        

        private UnityAction<bool> _requestPermissionsCallback;
        

        /// <summary>
        /// Callback for the most recent ShowAppInvite; it stays set after it has been invoked.
        /// </summary>
        private UnityAction<bool> _appInviteCallback;
        private Signal _onFacebookLoginFailedSignal;
        

        private Signal _onFacebookLoginSuccededSignal;

        public FacebookState State => _state;

        /// <summary>
        /// Set by Awake of whichever instance woke last.
        /// </summary>
        public static FacebookManager Instance { get; private set; }

        /// <summary>
        /// Static, so listeners can subscribe before any manager exists; OnStateChangeSignal
        /// creates it on first access.
        /// </summary>
        private static Signal _onStateChangeSignal;

        public static FacebookState GetState()
        {
            // Reports Uninitialized while no manager has woken yet.
            return Instance != null ? Instance.State : FacebookState.Uninitialized;
        }

        public bool IsLoggedIn => FB.IsLoggedIn;

        /// <summary>
        /// Both token accessors return null when there is no current access token, for example
        /// before any login.
        /// </summary>
        public IEnumerable<string> CurrentPermissions =>
            AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.Permissions : null;

        public string AccessTokenString => 
            AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.TokenString : null;

        public static Signal OnStateChangeSignal
        {
            get
            {
                // SetState dispatches only once someone has read this property, so state changes
                // before that are not broadcast.
                if (_onStateChangeSignal == null)
                {
                    _onStateChangeSignal = new Signal();
                }

                return _onStateChangeSignal;
            }
        }
        
        /// <summary>
        /// Created on first access like the state signal; OnFacebookLoginFailedSignal and
        /// OnFacebookLoginSuccededSignal are skipped by OnFacebookLoggedIn while still null.
        /// </summary>
        public Signal OnFacebookLoginFailedSignal
        {
            get
            {
                if (_onFacebookLoginFailedSignal == null)
                {
                    _onFacebookLoginFailedSignal = new Signal();
                }

                return _onFacebookLoginFailedSignal;
            }
        }
        
        public Signal OnFacebookLoginSuccededSignal
        {
            get
            {
                if (_onFacebookLoginSuccededSignal == null)
                {
                    _onFacebookLoginSuccededSignal = new Signal();
                }

                return _onFacebookLoginSuccededSignal;
            }
        }

        void Awake()
        {
            Instance = this;
           
            // Passing through Initializing gives listeners a change event even when the next
            // branch settles the state at once.
            SetState(FacebookState.Initializing);

            if (FB.IsInitialized)
            {
                // When the SDK was initialized earlier, the state comes straight from
                // FB.IsLoggedIn, and the deferred-link, appStarted and AutoLogin steps of
                // OnFacebookInitialized are not run.
                SetState(FB.IsLoggedIn ? FacebookState.LoggedIn : FacebookState.Initialized);
                FB.ActivateApp();
            }
            else
            {
                FB.Init(OnFacebookInitialized);
            }
        }

        /// <summary>
        /// On resume (pauseStatus false) the app is activated again, or Init is retried if the SDK
        /// is still not initialized.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                if (FB.IsInitialized)
                {
                    FB.ActivateApp();
                }
                else
                {
                    // A retried Init runs OnFacebookInitialized again, repeating the start events
                    // and AutoLogin.
                    FB.Init(OnFacebookInitialized);
                }
            }
        }

        /// <summary>
        /// Linear scan over the token's permissions with exact string comparison; no token gives
        /// false.
        /// </summary>
        public bool HasPermission(string permission)
        {
            var permissions = CurrentPermissions;
            if (permissions == null)
                return false;
            
            foreach (var p in permissions)
            {
                if (p == permission)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True only if every listed permission is granted; an empty list gives true.
        /// </summary>
        public bool HasPermissions(List<string> permissions)
        {
            foreach (var permission in permissions)
            {
                if (!HasPermission(permission))
                    return false;
            }
            return true;
        }

        public void ShowAppInvite(UnityAction<bool> appInviteCallback)
        {
            _appInviteCallback = appInviteCallback;
            // new Uri throws for a null or malformed AppLinkUrl or PreviewImageUrl, and then the
            // SDK call is not made.
            FB.Mobile.AppInvite(new Uri(AppLinkUrl), new Uri(PreviewImageUrl), AppInviteCallback);
        }

        /// <summary>
        /// Returns false at once when the SDK is not initialized. Otherwise the callback arrives
        /// later with whether all requested permissions are granted, and only if the login
        /// succeeds; a failed or cancelled login clears the request without calling it.
        /// </summary>
        public bool RequestPermissions(List<string> permissions, UnityAction<bool> resultCallback)
        {
            _requestPermissionsCallback = resultCallback;
            _requestedPermissions = permissions;
            bool result = LogIn(permissions, OnRequestedPermissionCheck);
            

            // LogIn refused, so the pending request is cleared and no later login result can
            // answer it.
            if (!result)
            {
                _requestPermissionsCallback = null;
                _requestedPermissions = null;
            }

            return result;
        }

        public void LogIn()
        {
            LogIn(RequiredPermissions);
        }
        
        public bool LogOut()
        {
            // Compares by enum order: any state ordered at or below Initialized is treated as not
            // logged in.
            if (State <= FacebookState.Initialized)
            {
                Debug.LogError("[FacebookManager].LogOut() - Not logged in!");
                return false;
            }
            
            FB.LogOut();
            SetState(FacebookState.Initialized);
            return true;
        }

        /// <summary>
        /// Init completion handler, also reached when OnApplicationPause retries Init.
        /// </summary>
        private void OnFacebookInitialized()
        {
            SetState(FacebookState.Initialized);
            FB.ActivateApp();
            
            FB.Mobile.FetchDeferredAppLinkData(DeepLinkCallback);
            FB.LogAppEvent("appStarted", null, new Dictionary<string, object>()
            {
                {"version", Assets.Scripts.Core.Game.Version.GetString(3, string.Empty, "003")}
            });

            if (AutoLogin)
            {
                LogIn();
            }
        }

        /// <summary>
        /// An empty deferred-link URL is ignored; otherwise the URL is logged as a DeepLinked
        /// event.
        /// </summary>
        private void DeepLinkCallback(IAppLinkResult result)
        {
            if (!string.IsNullOrEmpty(result.Url))
            {
                FB.LogAppEvent("DeepLinked", null, new Dictionary<string, object>()
                {
                    {"Url", result.Url}
                });
            }
        }

        /// <summary>
        /// A null result or a non-empty Error reports false and logs the error when a result
        /// exists; a cancelled invite also reports false, so only an error-free, non-cancelled
        /// result reports true.
        /// </summary>
        private void AppInviteCallback(IAppInviteResult result = null)
        {
            if (result != null && string.IsNullOrEmpty(result.Error))
            {
                if (result.Cancelled)
                {
                    if (_appInviteCallback != null)
                    {
                        _appInviteCallback(false);
                    }
                }
                else
                {
                    if (_appInviteCallback != null)
                    {
                        _appInviteCallback(true);
                    }
                }
            }
            else
            {
                if (result != null)
                {
                    Debug.LogErrorFormat("Error on AppInviteCallback {0}", result.Error);
                }

                if (_appInviteCallback != null)
                {
                    _appInviteCallback(false);
                }
            }
        }
        
        
        /// <summary>
        /// Any state ordered before Initialized refuses the login and returns false, leaving the
        /// state and stored callback untouched.
        /// </summary>
        private bool LogIn(List<string> permissions, UnityAction<bool> resultCallback = null)
        {
            if (State < FacebookState.Initialized)
            {
                Debug.LogError("[FacebookManager].RequestPermissions() - Facebook is not initialized!");
                return false;
            }
            
            SetState(FacebookState.LoggingIn);
            _loginCallback = resultCallback;
            FB.LogInWithReadPermissions(permissions, OnFacebookLoggedIn);
            
            return true;
        }

        /// <summary>
        /// Success needs a non-null result, no error and no cancel. The signals fire before
        /// SetState, so their listeners still read LoggingIn, while the callback runs after the new
        /// state is set.
        /// </summary>
        private void OnFacebookLoggedIn(ILoginResult result)
        {
            if (result != null && string.IsNullOrEmpty(result.Error) && !result.Cancelled)
            {
                if (_onFacebookLoginSuccededSignal != null)
                {
                    _onFacebookLoginSuccededSignal.Dispatch();
                }
                SetState(FacebookState.LoggedIn);
                if (_loginCallback != null)
                {
                    _loginCallback(true);
                }
            }
            else
            {
                if (_onFacebookLoginFailedSignal != null)
                {
                    _onFacebookLoginFailedSignal.Dispatch();
                }
                SetState(FacebookState.Initialized);
                if (_loginCallback != null)
                {
                    _loginCallback(false);
                }
            }
        }
        
        /// <summary>
        /// Acts as the login callback for RequestPermissions and always clears the pending request,
        /// whether or not it invoked the caller.
        /// </summary>
        private void OnRequestedPermissionCheck(bool loggedIn)
        {
            if (loggedIn)
            {
                if (_requestPermissionsCallback != null)
                {
                    _requestPermissionsCallback(HasPermissions(_requestedPermissions));
                }
            }

            _requestPermissionsCallback = null;
            _requestedPermissions = null;
        }
        
        /// <summary>
        /// Setting the current state again does nothing and dispatches nothing.
        /// </summary>
        private void SetState(FacebookState newState)
        {
            if (_state != newState)
            {
                _state = newState;
                
                if (_onStateChangeSignal != null)
                {
                    _onStateChangeSignal.Dispatch();
                }
            }
        }
    }
}
