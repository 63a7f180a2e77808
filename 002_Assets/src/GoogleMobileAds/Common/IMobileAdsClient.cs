/*
 * Platform client for settings that apply across the whole SDK: initialising with an app ID,
 * application volume and mute, and whether the app pauses when sent to the background on iOS.
 */
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // Interface for |GoogleMobileAds.API.MobileAds| used by
    // |GoogleMobileAds.Api.MobileAds |
    public interface IMobileAdsClient
    {
        void Initialize(string appId);
        void SetApplicationVolume(float volume);
        void SetApplicationMuted(bool muted);
        void SetiOSAppPauseOnBackground(bool pause);
    }
}
