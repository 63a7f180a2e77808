/*
 * Finds the banner, interstitial and rewarded-video providers that sit on the same GameObject and
 * hands each one out only while its component is enabled. Awake caches each interface together
 * with its MonoBehaviour. The public properties check that behaviour on every read, and OnDestroy
 * clears the caches.
 */
using UnityEngine;

namespace DorlaVia.Adverts
{
    public abstract class AAdverts : MonoBehaviour
    {
        public bool SetDontDestroyOnLoad = true;

        protected IBannerAds _banner;
        protected IInterstitialAds _interstitial;
        protected IRewardedVideoAds _rewardedVideo;

        protected MonoBehaviour _bannerMB;
        protected MonoBehaviour _interstitialMB;
        protected MonoBehaviour _rewardedVideoMB;

        /// <summary>
        /// Returns null when no provider was found, when it is not a MonoBehaviour, or when its
        /// component is disabled. Toggling enabled at runtime therefore switches a provider on or
        /// off without re-running Awake.
        /// </summary>
        public IBannerAds Banner => _bannerMB != null && _bannerMB.enabled ? _banner : null;
        public IInterstitialAds Interstitial => _interstitialMB != null && _interstitialMB.enabled ? _interstitial : null;
        public IRewardedVideoAds RewardedVideo => _rewardedVideoMB != null && _rewardedVideoMB.enabled ? _rewardedVideo : null;

        protected virtual void Awake()
        {
            _banner = GetComponent<IBannerAds>();
            _interstitial = GetComponent<IInterstitialAds>();
            _rewardedVideo = GetComponent<IRewardedVideoAds>();

            _bannerMB = _banner as MonoBehaviour;
            _interstitialMB = _interstitial as MonoBehaviour;
            _rewardedVideoMB = _rewardedVideo as MonoBehaviour;

            if (SetDontDestroyOnLoad)
            {
                DontDestroyOnLoad(this);
            }
        }

        protected virtual void OnDestroy()
        {
            _banner = null;
            _interstitial = null;
            _rewardedVideo = null;

            _bannerMB = null;
            _interstitialMB = null;
            _rewardedVideoMB = null;

        }
    }
}
