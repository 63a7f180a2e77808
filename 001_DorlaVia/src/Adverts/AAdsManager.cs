/*
 * Defines the shared front for the game's adverts. It is a singleton base whose subclasses report
 * readiness and show interstitials, rewarded videos and banners, while callers subscribe to its
 * signals for results. Subclasses raise events through the protected On... methods. Each of these
 * dispatches on a private signal that a read-only property exposes. The generic GetAdverts filters
 * the subclass's provider list by type, and OnDestroy detaches listeners before the singleton base
 * tears down.
 */
using System.Collections.Generic;
using DorlaVia.DataStructures.MinMax;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DorlaVia.Adverts
{
    public abstract class AAdsManager : Singleton<AAdsManager>
    {
        #region Settings
        public bool HasRemoveAds;

        public bool IsDeveloper;

        public int MatchesPlayedForInterstitial = 10;
        #endregion

        #region Signals
        /// <summary>
        /// Each signal is created with the object and exposed by a getter, so listeners can
        /// subscribe before any advert event occurs.
        /// </summary>
        private Signal<bool> _onRewardedVideoAvailabilityChangeSignal = new Signal<bool>();
        public Signal<bool> OnRewardedVideoAvailabilityChangeSignal => _onRewardedVideoAvailabilityChangeSignal;
        protected void OnRewardedVideoAvailabilityChange(bool loaded) => _onRewardedVideoAvailabilityChangeSignal.Dispatch(loaded);

        private Signal<string, bool> _onRewardedVideoResultSignal = new Signal<string, bool>();
        public Signal<string, bool> OnRewardedVideoResultSignal => _onRewardedVideoResultSignal;
        /// <summary>
        /// Virtual, so an override that does not call the base leaves OnRewardedVideoResultSignal
        /// listeners without the result.
        /// </summary>
        protected virtual void OnRewardedVideoWatchResult(string uniqueVideoID, bool completed) => _onRewardedVideoResultSignal.Dispatch(uniqueVideoID, completed);

        private Signal<bool> _onRewardedVideoPlayingChangeSignal = new Signal<bool>();
        public Signal<bool> OnRewardedVideoPlayingChangeSignal => _onRewardedVideoPlayingChangeSignal;
        protected void OnRewardedVideoPlayingChange(bool loaded) => _onRewardedVideoPlayingChangeSignal.Dispatch(loaded);

        private Signal<bool> _onInterstitialLoadedSignal = new Signal<bool>();
        public Signal<bool> OnInterstitialLoadedSignal => _onInterstitialLoadedSignal;
        protected void OnInterstitialLoaded(bool loaded) => _onInterstitialLoadedSignal.Dispatch(loaded);

        private Signal _onInterstitialClosedSignal = new Signal();
        public Signal OnInterstitialClosedSignal => _onInterstitialClosedSignal;
        protected virtual void OnInterstitialClosed() => _onInterstitialClosedSignal.Dispatch();

        private Signal<bool> _onBannerVisibilityChangeSignal = new Signal<bool>();
        public Signal<bool> OnBannerVisibilityChangSignal => _onBannerVisibilityChangeSignal;
        protected virtual void OnBannerVisibilityChange(bool visible) => _onBannerVisibilityChangeSignal.Dispatch(visible);
        #endregion

        #region Virtual Properties
        public abstract bool IsInterstitialReady { get; }

        public abstract bool IsRewardedVideoReady { get; }

        /// <summary>
        /// Defaults to false; a subclass overrides it to report rewarded video as switched off.
        /// </summary>
        public virtual bool IsRewardedVideoTurnedOff => false;

        public abstract bool IsBannerReady { get; }
        #endregion

        #region Manager Methods
        public abstract bool ShowInterstitialIfReady(string source);

        /// <summary>
        /// Dispatches the current IsRewardedVideoReady value without waiting for a provider event,
        /// so a listener added after the last change still receives the present state.
        /// </summary>
        public void UpdateRewardedVideoAvailability() => OnRewardedVideoAvailabilityChangeSignal.Dispatch(IsRewardedVideoReady);

        public abstract bool ShowRewardedVideoIfReady(string locationID);

        public abstract bool ShowBannerIfReady(BannerPosition position, BannerSize size = BannerSize.Normal);

        public abstract void HideBanner(BannerPosition position = BannerPosition.All);
        #endregion

        #region Adverts
        public abstract List<AAdverts> GetAdverts();

        /// <summary>
        /// Walks the subclass's list in order and keeps each entry that casts to T, so the result
        /// keeps that order and is empty when nothing matches. For example, [MockAdverts,
        /// UnityAdverts] with T = MockAdverts yields one element. A null entry fails the cast and
        /// is dropped.
        /// </summary>
        public List<T> GetAdverts<T>() where T : AAdverts
        {
            List<T> adverts = new List<T>();
            List<AAdverts> allAdverts = GetAdverts();
            for (int i = 0; i < allAdverts.Count; i++)
            {
                T advert = allAdverts[i] as T;
                if (advert != null)
                {
                    adverts.Add(advert);
                }
            }
            return adverts;
        }
        #endregion

        #region Unity Callbacks
        /// <summary>
        /// Clears listeners from the three rewarded-video signals and the two interstitial signals
        /// and drops their references, then lets the singleton base finish.
        /// </summary>
        public override void OnDestroy()
        {
            _onRewardedVideoAvailabilityChangeSignal.RemoveListenerAll();
            _onRewardedVideoResultSignal.RemoveListenerAll();
            _onRewardedVideoPlayingChangeSignal.RemoveListenerAll();
            _onInterstitialLoadedSignal.RemoveListenerAll();
            _onInterstitialClosedSignal.RemoveListenerAll();
            _onRewardedVideoAvailabilityChangeSignal = null;
            _onRewardedVideoResultSignal = null;
            _onRewardedVideoPlayingChangeSignal = null;
            _onInterstitialLoadedSignal = null;
            _onInterstitialClosedSignal = null;
            base.OnDestroy();
        }
        #endregion
    }
}
