// Stand-in for the Facebook SDK (Facebook.Unity): FB.Init initializes at once; login, share and app
// invite are logged and answered as cancelled (the login also with an error, so nobody is logged in)
// unless a test has set FB.StandInPlayerAccepts; logout and app events are logged.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// The answer of a Facebook call.
    /// </summary>
    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    public interface IAppInviteResult : IResult
    {
    }

    public interface IAppLinkResult : IResult
    {
        string Url { get; }
    }

    /// <summary>
    /// The logged-in player's token.
    /// </summary>
    public class AccessToken
    {
        internal AccessToken(string tokenString, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            Permissions = permissions;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }

    /// <summary>
    /// The Facebook SDK.
    /// </summary>
    public static class FB
    {
        /// <summary>
        /// Stand-in only: while true, the player accepts every dialog (login with the asked
        /// permissions, share, invite); while false, the default, the player cancels them.
        /// </summary>
        public static bool StandInPlayerAccepts;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>Stand-in only: the link of the last share dialog, null before one.</summary>
        public static Uri StandInLastSharedLink { get; private set; }

        /// <summary>
        /// Stand-in only: not initialized, nobody logged in, dialogs cancelled.
        /// </summary>
        public static void StandInReset()
        {
            StandInPlayerAccepts = false;
            IsInitialized = false;
            AccessToken.CurrentAccessToken = null;
            StandInLastSharedLink = null;
        }

        public static void Init(InitDelegate onInitComplete = null)
        {
            Debug.Log("[FB] Init");
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
            Debug.Log("[FB] ActivateApp");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var asked = permissions != null ? permissions.ToList() : new List<string>();
            Debug.LogFormat("[FB] LogInWithReadPermissions ({0})", string.Join(", ", asked));
            FacebookResult result;
            if (StandInPlayerAccepts)
            {
                AccessToken.CurrentAccessToken = new AccessToken(Guid.NewGuid().ToString("N"), asked);
                result = new FacebookResult(null, false);
            }
            else
            {
                result = new FacebookResult("Login cancelled by the player", true);
            }
            Debug.LogFormat("[FB] Login: {0}", result.RawResult);
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void LogOut()
        {
            Debug.Log("[FB] LogOut");
            AccessToken.CurrentAccessToken = null;
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.LogFormat("[FB] LogAppEvent {0} {1} {2}", logEvent, valueToSum,
                parameters != null ? string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) : string.Empty);
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Debug.LogFormat("[FB] ShareLink {0} \"{1}\" \"{2}\" {3}", contentURL, contentTitle, contentDescription, photoURL);
            StandInLastSharedLink = contentURL;
            var result = StandInPlayerAccepts
                ? new FacebookResult(null, false, Guid.NewGuid().ToString("N"))
                : new FacebookResult(null, true);
            Debug.LogFormat("[FB] Share: {0}", result.RawResult);
            if (callback != null)
            {
                callback(result);
            }
        }

        /// <summary>
        /// The SDK's mobile-only calls.
        /// </summary>
        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                Debug.LogFormat("[FB] AppInvite {0} {1}", appLinkUrl, previewImageUrl);
                var result = new FacebookResult(null, !StandInPlayerAccepts);
                Debug.LogFormat("[FB] AppInvite: {0}", result.RawResult);
                if (callback != null)
                {
                    callback(result);
                }
            }

            /// <summary>The game was not started from a link: the answer has no URL.</summary>
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
            {
                Debug.Log("[FB] FetchDeferredAppLinkData");
                if (callback != null)
                {
                    callback(new FacebookResult(null, false));
                }
            }
        }

        /// <summary>
        /// The answer that the stand-in gives to each call.
        /// </summary>
        private class FacebookResult : ILoginResult, IShareResult, IAppInviteResult, IAppLinkResult
        {
            public FacebookResult(string error, bool cancelled, string postId = null)
            {
                Error = error;
                Cancelled = cancelled;
                PostId = postId;
                ResultDictionary = new Dictionary<string, object>();
                if (cancelled)
                {
                    ResultDictionary["cancelled"] = true;
                }
                if (error != null)
                {
                    ResultDictionary["error"] = error;
                }
                if (postId != null)
                {
                    ResultDictionary["postId"] = postId;
                }
                RawResult = JsonConvert.SerializeObject(ResultDictionary);
            }

            public string Error { get; private set; }
            public IDictionary<string, object> ResultDictionary { get; private set; }
            public string RawResult { get; private set; }
            public bool Cancelled { get; private set; }
            public string PostId { get; private set; }
            public string Url { get { return null; } }
        }
    }
}

namespace Facebook.Unity.Settings
{
}

namespace Facebook.MiniJSON
{
}
