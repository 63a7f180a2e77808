using strange.extensions.signal.impl;

namespace DorlaVia.Adverts
{
    public enum BannerSize { Small, Normal, Large, Standart320X50 = Normal };

    /// <summary>
    /// Where a banner shows. None is no particular place (the provider's own); All stands for every
    /// position, as when hiding all banners.
    /// </summary>
    public enum BannerPosition { None, All, Bottom }

    // Separates ad markers for rewarded videos and interstitials while allowing App to have one video/interstitial manager
    public interface IAdAnalytics
    {
        void LogInterstitialShown(string source);
    }

    public interface IRewardedVideoAds
    {
        void Load(string adTag = null);
        /// <summary>
        /// Returns false when no video is loaded; the same uniqueVideoID comes back through
        /// OnVideoWatchResultSignal.
        /// </summary>
        bool ShowIfReady( string uniqueVideoID, string adTag = null); // uniqueVideoID: When validated it's used to check from what video it comes from to grant his reward
        bool IsLoaded(string adTag = null);
        /// <summary>
        /// Carries the new loaded state whenever it changes.
        /// </summary>
        Signal<bool> OnVideoLoadedChangeSignal { get; }
        // The unique ID we give to this video must return as a result
        Signal<string,bool> OnVideoWatchResultSignal { get; }
    }

    public interface IInterstitialAds
    {
        void Load(string adTag = null);
        bool ShowIfReady(string adTag = null);
        /// <summary>
        /// Unlike ShowIfReady, this loads first, so a show can still happen when nothing was loaded
        /// yet.
        /// </summary>
        void LoadAndShow(string adTag = null);

        bool IsLoaded(string adTag = null);

        Signal<bool> OnInterstitialLoadedChangeSignal { get; }
        Signal OnInterstitialClosedSignal { get; }
    }

    public interface IBannerAds 
    {
        bool ShowIfReady(BannerPosition position, BannerSize size = BannerSize.Normal);
        /// <summary>
        /// Defaults to every position, so a call with no argument hides all banners.
        /// </summary>
        void Hide( BannerPosition position = BannerPosition.All);
        
        bool IsShown { get; }
        bool IsLoaded(BannerPosition position);
    }

}
