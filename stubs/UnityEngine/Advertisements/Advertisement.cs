// Stand-in for Unity Ads' banner (UnityEngine.Advertisements): a load gets no fill (the error callback)
// unless a test has called StandInFillNextLoad; a banner shows only when a load has filled.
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
            private static bool _fillNextLoad;
            private static bool _isShown;
            private static BannerOptions _shownOptions;

            public static bool isLoaded { get; private set; }

            /// <summary>
            /// Stand-in only: the next load fills, so the banner can be shown.
            /// </summary>
            public static void StandInFillNextLoad()
            {
                _fillNextLoad = true;
            }

            /// <summary>
            /// Stand-in only: no banner loaded or shown, and no fill.
            /// </summary>
            public static void StandInReset()
            {
                _fillNextLoad = false;
                _isShown = false;
                _shownOptions = null;
                isLoaded = false;
            }

            public static void Load(string placementId, BannerLoadOptions options)
            {
                Debug.LogFormat("[Advertisement] Banner load {0}", placementId);
                if (_fillNextLoad)
                {
                    _fillNextLoad = false;
                    isLoaded = true;
                    if (options != null && options.loadCallback != null)
                    {
                        options.loadCallback();
                    }
                }
                else if (options != null && options.errorCallback != null)
                {
                    options.errorCallback("No fill for placement " + placementId);
                }
            }

            /// <summary>
            /// Shows the banner when a load has filled; otherwise nothing is shown.
            /// </summary>
            public static void Show(string placementId, BannerOptions options)
            {
                if (!isLoaded)
                {
                    Debug.LogFormat("[Advertisement] Banner {0} not loaded, not shown", placementId);
                    return;
                }
                Debug.LogFormat("[Advertisement] Banner show {0}", placementId);
                _isShown = true;
                _shownOptions = options;
                if (options != null && options.showCallback != null)
                {
                    options.showCallback();
                }
            }

            /// <summary>
            /// Hides the shown banner; destroy also unloads it, so it must load again.
            /// </summary>
            public static void Hide(bool destroy = false)
            {
                Debug.LogFormat("[Advertisement] Banner hide (destroy: {0})", destroy);
                if (destroy)
                {
                    isLoaded = false;
                }
                if (_isShown)
                {
                    _isShown = false;
                    var options = _shownOptions;
                    _shownOptions = null;
                    if (options != null && options.hideCallback != null)
                    {
                        options.hideCallback();
                    }
                }
            }
        }
    }
}
