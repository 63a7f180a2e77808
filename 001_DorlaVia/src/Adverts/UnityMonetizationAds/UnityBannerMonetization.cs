/*
 * Drives the Unity Ads banner for one placement ID. Awake wires the SDK callbacks into option
 * objects, Start requests the first load, and ShowIfReady shows the banner once the SDK reports it
 * loaded. Hide usually just hides the banner. Once more than reloadTime seconds have passed since
 * the first show of the current cycle, it destroys the banner and requests a fresh one. The
 * callbacks keep _isLoading and IsShown in step with the SDK.
 */
using UnityEngine;
using UnityEngine.Advertisements;

namespace DorlaVia.Adverts.UnityMonetizationAds
{
    public class UnityBannerMonetization : MonoBehaviour, IBannerAds
    {
        public string BannerID;
        #region Visual Ads Implementation
        /// <summary>
        /// Time.time at the first show since the last reset; null before that show.
        /// </summary>
        private float? timeStamp;
        public int reloadTime = 30;
        #endregion

        #region Fields
        private BannerOptions _bannerOptions;
        private BannerLoadOptions _bannerLoadOptions;

        private bool _isLoading;
        #endregion

        #region Properties
        public bool IsShown
        {
            get;
            private set;
        }
        #endregion

        #region Unity Event Functions

        private void Awake()
        {
            _bannerOptions = new BannerOptions();
            _bannerOptions.showCallback = new BannerOptions.BannerCallback(OnBannerShown);
            _bannerOptions.hideCallback = new BannerOptions.BannerCallback(OnBannerHidden);

            _bannerLoadOptions = new BannerLoadOptions();
            _bannerLoadOptions.loadCallback = new BannerLoadOptions.LoadCallback(OnBannerLoaded);
            _bannerLoadOptions.errorCallback = new BannerLoadOptions.ErrorCallback(OnBannerLoadError);
        }

        private void Start()
        {
            LoadBanner();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shows whatever is loaded under BannerID; the position and size arguments do not change
        /// the call.
        /// </summary>
        public bool ShowIfReady(BannerPosition position, BannerSize size = BannerSize.Normal)
        {
            if (IsLoaded(BannerPosition.None))
            {
                Advertisement.Banner.Show(BannerID, _bannerOptions);
                return true;
            }
            return false;
        }

        public void Hide(BannerPosition position = BannerPosition.All)
        {
            // With reloadTime 30 and a first show at 10s, Hide at 35s only hides (10 < 5 fails).
            // Hide at 45s destroys (10 < 15) and reloads.
            bool destroy = IsResetTime();
            Advertisement.Banner.Hide(destroy);
            if (destroy)
                LoadBanner();
        }

        public bool IsLoaded(BannerPosition position) =>  Advertisement.Banner.isLoaded;


        /// <summary>
        /// Skips the request while the SDK holds a banner or a request is pending, and either load
        /// callback clears the pending flag.
        /// </summary>
        private void LoadBanner()
        {
            // Load the Ad Unit with banner content.
            if(!Advertisement.Banner.isLoaded && !_isLoading)
            {
                _isLoading = true;
                Debug.Log("[UnityMonetization] Loading Banner");
                Advertisement.Banner.Load(BannerID, _bannerLoadOptions);
            }
        }

        private void OnBannerLoaded()
        {
            Debug.Log("[UnityMonetization] Banner loaded");
            _isLoading = false;

        }

        private void OnBannerLoadError(string errorMessage)
        {
            Debug.Log("[UnityMonetization] Banner load error: " + errorMessage);
            _isLoading = false;
        }

        /// <summary>
        /// A true result also clears timeStamp, so the next show starts a new cycle.
        /// </summary>
        private bool IsResetTime()
        {
            bool result = timeStamp != null && timeStamp < Time.time - reloadTime;
            if (result)
            {
                timeStamp = null;
            }
                
            return result;
        }

        #region Banner Callbacks

        private void OnBannerShown()
        {
            Debug.Log("[UnityMonetization] Banner shown");
            IsShown = true;
            // Only the first show of a cycle sets the stamp, so repeated show and hide pairs do
            // not push the reload back.
            if(timeStamp == null)
                timeStamp = Time.time;
        }

        private void OnBannerHidden()
        {
            Debug.Log("[UnityMonetization] Banner hidden");
            IsShown = false;
        }
        #endregion
        #endregion
    }
}
