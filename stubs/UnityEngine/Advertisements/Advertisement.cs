// Stand-in for Unity Ads' banner (UnityEngine.Advertisements): a load gets no fill (the error callback),
// so no banner is ever loaded or shown.
namespace UnityEngine.Advertisements
{
    /// <summary>
    /// Callbacks for a banner being shown and hidden.
    /// </summary>
    public class BannerOptions
    {
        public delegate void BannerCallback();

        public BannerCallback showCallback { get; set; }
        public BannerCallback hideCallback { get; set; }
    }

    /// <summary>
    /// Callbacks for a banner load.
    /// </summary>
    public class BannerLoadOptions
    {
        public delegate void LoadCallback();

        public delegate void ErrorCallback(string message);

        public LoadCallback loadCallback { get; set; }
        public ErrorCallback errorCallback { get; set; }
    }

    /// <summary>
    /// Unity Ads.
    /// </summary>
    public static class Advertisement
    {
        /// <summary>
        /// The one banner of Unity Ads.
        /// </summary>
        public static class Banner
        {
            public static bool isLoaded { get { return false; } }

            public static void Load(string placementId, BannerLoadOptions options)
            {
                Debug.LogFormat("[Advertisement] Banner load {0}", placementId);
                if (options != null && options.errorCallback != null)
                {
                    options.errorCallback("No fill for placement " + placementId);
                }
            }

            /// <summary>
            /// Shows nothing: no load has filled.
            /// </summary>
            public static void Show(string placementId, BannerOptions options)
            {
                Debug.LogFormat("[Advertisement] Banner {0} not loaded, not shown", placementId);
            }

            public static void Hide(bool destroy = false)
            {
                Debug.LogFormat("[Advertisement] Banner hide (destroy: {0})", destroy);
            }
        }
    }
}
