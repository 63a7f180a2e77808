/*
 * Platform client for a loaded custom native template ad. It reads the template ID, and the text
 * and image bytes for an asset key, lists the available asset names, and reports clicks and
 * impressions.
 */
using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    // Interface for |GoogleMobileAds.API.CustomNativeTemplateAd| used by
    // |GoogleMobileAds.Api.CustomNativeTemplateAd |
    public interface ICustomNativeTemplateClient
    {
        string GetTemplateId();

        byte[] GetImageByteArray(string key);

        List<string> GetAvailableAssetNames();

        string GetText(string key);

        void PerformClick(string assetName);

        void RecordImpression();
    }
}
