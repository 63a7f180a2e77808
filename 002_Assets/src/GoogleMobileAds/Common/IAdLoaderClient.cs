/*
 * Platform client behind the ad loader. LoadAd starts a request, and its outcome arrives through
 * the failure event or the custom native template loaded event.
 */
using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // Interface for |GoogleMobileAds.API.AdLoader| used by
    // |GoogleMobileAds.Api.AdLoader |
    public interface IAdLoaderClient
    {
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        void LoadAd(AdRequest request);
    }
}
