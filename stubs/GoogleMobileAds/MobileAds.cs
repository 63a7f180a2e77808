// Stand-in for Google Mobile Ads (GoogleMobileAds.Api), the parts not vendored in the game's folder:
// MobileAds.Initialize (logged) and the ad request with its builder. No ad is ever loaded or filled.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The SDK's start.
    /// </summary>
    public class MobileAds
    {
        public static void Initialize(string appId)
        {
            Debug.LogFormat("[MobileAds] Initialize {0}", appId);
        }
    }

    /// <summary>
    /// A request for an ad.
    /// </summary>
    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            public Builder AddTestDevice(string deviceId)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    /// <summary>
    /// The reward of a rewarded ad.
    /// </summary>
    public class Reward : EventArgs
    {
    }

    /// <summary>
    /// The event arguments of a failed ad load.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The event arguments of a loaded custom native ad.
    /// </summary>
    public class CustomNativeEventArgs : EventArgs
    {
    }
}

namespace GoogleMobileAds.Common
{
    using GoogleMobileAds.Api;

    /// <summary>
    /// The platform client of a rewarded ad (the game's folder holds its dummy implementation).
    /// </summary>
    public interface IRewardedAdClient
    {
        event EventHandler<EventArgs> OnAdLoaded;
        event EventHandler<AdErrorEventArgs> OnAdFailedToLoad;
        event EventHandler<AdErrorEventArgs> OnAdFailedToShow;
        event EventHandler<EventArgs> OnAdOpening;
        event EventHandler<EventArgs> OnAdClosed;
        event EventHandler<Reward> OnUserEarnedReward;

        void CreateRewardedAd(string adUnitId);
        void LoadAd(AdRequest request);
        bool IsLoaded();
        void Show();
        string MediationAdapterClassName();
        void SetServerSideVerificationOptions(ServerSideVerificationOptions serverSideVerificationOptions);
    }
}
