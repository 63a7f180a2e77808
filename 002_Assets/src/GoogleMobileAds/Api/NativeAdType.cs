namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The type of native ad.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// Native ad with custom template.
        /// </summary>
        CustomTemplate,
    }
}
