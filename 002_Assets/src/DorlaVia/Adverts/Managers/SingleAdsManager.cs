/*
 * Routes ad requests to one AAdverts provider, with an optional mock provider for developer mode.
 * For interstitials and rewarded videos, the mock is used only when IsDeveloper is set and its ad
 * is already loaded. Otherwise the real provider answers, and a missing provider or ad type yields
 * false. Start subscribes to the real provider's signals, so Adverts must be assigned before Start
 * runs. Rewarded playback state and banner visibility are reported to the base class through
 * OnRewardedVideoPlayingChange and OnBannerVisibilityChange.
 */
#region

using System.Collections.Generic;
using UnityEngine;

#endregion

namespace DorlaVia.Adverts.Managers
{
    public class SingleAdsManager : AAdsManager
    {
        [Header("Adverts")] public AAdverts Adverts;
        public AAdverts MockAdverts;

        /// <summary>
        /// Returns an empty list when Adverts is unassigned; the mock provider is not included.
        /// </summary>
        public override List<AAdverts> GetAdverts()
        {
            var list = new List<AAdverts>();
            if (Adverts != null)
            {
                list.Add(Adverts);
            }
            return list;
        }

        public override bool IsInterstitialReady
        {
            get
            {
                if (IsDeveloper && MockAdverts != null && MockAdverts.Interstitial != null &&
                    MockAdverts.Interstitial.IsLoaded())
                {
                    // Example: with IsDeveloper true and a loaded mock interstitial, this returns
                    // true even if the real interstitial is not loaded.
                    return MockAdverts.Interstitial.IsLoaded();
                }
                if (Adverts != null && Adverts.Interstitial != null)
                {
                    return Adverts.Interstitial.IsLoaded();
                }
                return false;
            }
        }

        public override bool IsRewardedVideoReady
        {
            get
            {
                if (IsDeveloper && MockAdverts != null && MockAdverts.RewardedVideo != null &&
                    MockAdverts.RewardedVideo.IsLoaded())
                {
                    return MockAdverts.RewardedVideo.IsLoaded();
                }
                if (Adverts != null && Adverts.RewardedVideo != null)
                {
                    return Adverts.RewardedVideo.IsLoaded();
                }
                return false;
            }
        }

        /// <summary>
        /// Readiness is checked only for the bottom position, whatever position the banner is later
        /// shown at. Banners have no mock path.
        /// </summary>
        public override bool IsBannerReady
        {
            get
            {
                if (Adverts != null && Adverts.Banner != null)
                {
                    return Adverts.Banner.IsLoaded(BannerPosition.Bottom);
                }
                return false;
            }
        }

        protected virtual void Start()
        {
            // Only the real provider's signals are subscribed, so mock ads raise no callbacks
            // here.
            if (Adverts.RewardedVideo != null)
            {
                Adverts.RewardedVideo.OnVideoWatchResultSignal.AddListener(OnRewardedVideoWatchResult);
                Adverts.RewardedVideo.OnVideoLoadedChangeSignal.AddListener(OnRewardedVideoAvailabilityChange);
            }
            
            if (Adverts.Interstitial != null)
            {
                Adverts.Interstitial.OnInterstitialLoadedChangeSignal.AddListener(OnInterstitialLoaded);
                Adverts.Interstitial.OnInterstitialClosedSignal.AddListener(OnInterstitialClosed);
            }
        }

        /// <summary>
        /// Empty hooks for subclasses; nothing in this class calls them.
        /// </summary>
        public virtual void MuteSoundsAndMusic()
        {
        }

        public virtual void UnmuteSoundsAndMusic()
        {
        }

        public override bool ShowInterstitialIfReady(string sourceForAnalytics)
        {
            // HasRemoveAds blocks interstitials only; rewarded videos and banners ignore it.
            if (HasRemoveAds)
            {
                return false;
            }
            if (IsDeveloper && MockAdverts != null && MockAdverts.Interstitial != null &&
                MockAdverts.Interstitial.IsLoaded())
            {
                return MockAdverts.Interstitial.ShowIfReady();
            }
            if (Adverts != null && Adverts.Interstitial != null)
            {
                return Adverts.Interstitial.ShowIfReady();
            }
            return false;
        }

        public override bool ShowRewardedVideoIfReady(string locationID)
        {
            if (IsDeveloper && MockAdverts != null && MockAdverts.RewardedVideo != null &&
                MockAdverts.RewardedVideo.IsLoaded())
            {
                return MockAdverts.RewardedVideo.ShowIfReady(locationID);
            }
            if (Adverts != null && Adverts.RewardedVideo != null)
            {
                // Playing is reported before the show call and cleared in
                // OnRewardedVideoWatchResult, or at once if the show fails; mock playback reports neither.
                OnRewardedVideoPlayingChange(true);
                var shown = Adverts.RewardedVideo.ShowIfReady(locationID);
                if (!shown)
                {
                    OnRewardedVideoPlayingChange(false);
                }
                return shown;
            }
            return false;
        }

        protected override void OnRewardedVideoWatchResult(string uniqueVideoID, bool completed)
        {
            base.OnRewardedVideoWatchResult(uniqueVideoID, completed);
            OnRewardedVideoPlayingChange(false);
        }

        /// <summary>
        /// Holds whether the last show call succeeded. HideBanner acts only while it is true and
        /// does not reset it, so each later hide calls Hide and reports false visibility again.
        /// </summary>
        private bool _bannerVisible;
        public override bool ShowBannerIfReady(BannerPosition position,
            BannerSize size = BannerSize.Standart320X50)
        {
            if (Adverts != null && Adverts.Banner != null)
            {
                // A failed show sets the flag to false without reporting any visibility change.
                _bannerVisible = Adverts.Banner.ShowIfReady(position, size);
                if (_bannerVisible)
                {
                    OnBannerVisibilityChange(true);
                }
                return _bannerVisible;
            }
            return false;
        }

        public override void HideBanner(BannerPosition position)
        {
            if (Adverts != null && Adverts.Banner != null && _bannerVisible)
            {
                Adverts.Banner.Hide(position);
                if (_bannerVisible)
                {
                    OnBannerVisibilityChange(false);
                }
            }
        }
    }
}
