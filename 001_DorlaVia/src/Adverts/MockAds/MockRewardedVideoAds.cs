/*
 * Simulates a rewarded-video network with the same tagged, delayed load cycle as the mock
 * interstitial. ShowIfReady records the caller's video ID, dims the screen and draws two IMGUI
 * buttons. Video Watched reports the ID with true and Video Skipped reports it with false. Both
 * buttons remove the overlay, forget the ID and can reload. Signals are created on first read, and
 * a dispatch is skipped while its signal was never requested.
 */
using UnityEngine;
using DorlaVia.DataStructures.MinMax;
using System.Collections;
using System;
using TMPro;
using strange.extensions.signal.impl;

namespace DorlaVia.Adverts.MockAds
{
    public class MockRewardedVideoAds : MonoBehaviour, IRewardedVideoAds
    {
        [Header("Loading")]
        public bool AutoPreload = true;
        public int AutoPreloadDelay = 5;
        public bool ReloadAfterShown = true;
        /// <summary>
        /// Each Load draws one RandomValue from this range as its simulated load time in seconds.
        /// </summary>
        [MinMax(0, 30)] public MinMaxPair VirtualLoadTime = new MinMaxPair(2, 10);

        private bool _adIsLoaded;
        private string _loadedTag;
        private string _loadingTag;
        private bool _loadingVideo;
        private GameObject _screenBlocker;

        private readonly GUIStyle _debugStyle = new GUIStyle();
        /// <summary>
        /// The ID given to ShowIfReady, held until a result button reports it back.
        /// </summary>
        private string _watchingVideoID;
        private bool _showingVideo;

        private Signal<bool> _onVideoLoadedChangeSignal;
        public Signal<bool> OnVideoLoadedChangeSignal
        {
            get
            {
                if (_onVideoLoadedChangeSignal == null)
                {
                    _onVideoLoadedChangeSignal = new Signal<bool>();
                }
                return _onVideoLoadedChangeSignal;
            }
        }

        /// <summary>
        /// Carries the video ID and whether it was watched to the end; it is created on first read.
        /// </summary>
        private Signal<string, bool> _onVideoWatchResultSignal;
        public Signal<string, bool> OnVideoWatchResultSignal
        {
            get
            {
                if (_onVideoWatchResultSignal == null)
                {
                    _onVideoWatchResultSignal = new Signal<string, bool>();
                }
                return _onVideoWatchResultSignal;
            }
        }

        private void Start()
        {
            Debug.Log("[MockAds] Initializing RewardedVideo Ads (not really :))");
            _debugStyle.normal.textColor = Color.white;
            _debugStyle.alignment = TextAnchor.MiddleCenter;
            // Integer arithmetic: a screen width of 720 gives 9360 / 480 = 19.
            _debugStyle.fontSize = Mathf.RoundToInt(13 * Screen.width / 480);
            if (AutoPreload)
            {
                StartCoroutine(DelayedLoad(AutoPreloadDelay));
            }
        }

        private IEnumerator DelayedLoad(float time)
        {
            yield return new WaitForSeconds(time);
            Load();
        }

        private Rect NewRect(float x, float y, float width, float height)
        {
            x = Screen.width * x / 100f;
            y = Screen.height * y / 100f;
            width = Screen.width * width / 100f;
            height = Screen.height * height / 100f;
            Rect rect = new Rect(x, y, width, height);
            return rect;
        }

        private void OnGUI()
        {
            if (_showingVideo)
            {
                GUI.depth = 100;
                // Two 45%-wide buttons start at 3% and 52% of the width, leaving a gap between
                // them. The left one ends the video as skipped and the right one as watched.
                if (GUI.Button(NewRect(3, 87, 45, 10), "Video Skipped", _debugStyle))
                {
                    HandleRewardVideoClosed();
                }
                if (GUI.Button(NewRect(52, 87, 45, 10), "Video Watched", _debugStyle))
                {
                    HandleRewardVideoRewarded();
                }
            }
        }

        private void OnDestroy()
        {
            if (_onVideoLoadedChangeSignal != null)
            {
                _onVideoLoadedChangeSignal.RemoveListenerAll();
                _onVideoLoadedChangeSignal = null;
            }
            if (_onVideoWatchResultSignal != null)
            {
                _onVideoWatchResultSignal.RemoveListenerAll();
                _onVideoWatchResultSignal = null;
            }
        }


        /// <summary>
        /// Ignored while loading, and it only warns for a tag already loaded. Any other tag starts
        /// a new delayed load.
        /// </summary>
        public void Load(string adTag = null)
        {
            if (_loadingVideo)
            {
                Debug.Log("[MockAds] Video already Loading");
                return;
            }
            if (IsLoaded(adTag))
            {
                Debug.LogWarning("[MockAds] Video already loaded");
                return;
            }

            _loadingVideo = true;
            _loadingTag = adTag;
            Debug.Log("[MockAds] Loading Video");
            StartCoroutine(DelayedAdLoading(VirtualLoadTime.RandomValue));
        }

        public void LoadAndShow(string adTag = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Shows only when a video was loaded with exactly this tag. The ID is stored first so the
        /// result handlers can report it.
        /// </summary>
        public bool ShowIfReady(string uniqueVideoID, string adTag = null)
        {
            if(IsLoaded(adTag))
            {
                Debug.LogFormat("[MockAds] Showing Video {0}", uniqueVideoID);
                _watchingVideoID = uniqueVideoID;
                HandleRewardVideoStarted();
                return true;
            }
            return false;
        }

        public bool IsLoaded(string adTag = null) => _adIsLoaded && _loadedTag == adTag;

        private void SetIsLoaded(bool loaded)
        {
            _adIsLoaded = loaded;
            if (_onVideoLoadedChangeSignal != null)
            {
                // Sends IsLoaded() for the null tag, so a video loaded under a tag reports false
                // to listeners.
                _onVideoLoadedChangeSignal.Dispatch(IsLoaded());
            }
        }

        private IEnumerator DelayedAdLoading(float time)
        {
            yield return new WaitForSeconds(time);
            // The loaded tag and flags are settled before the signal fires.
            _loadedTag = _loadingTag;
            _loadingTag = null;
            _loadingVideo = false;
            SetIsLoaded(true);
            Debug.LogFormat("[MockAds] Video On Loaded ({0})", IsLoaded());
        }

        private void HandleRewardVideoStarted()
        {
            Debug.Log("[MockAds] Video Started");
            _screenBlocker = MockUtils.ShowBlockingOverlay(new Color(0, 0, 0, 0.7f));
            _showingVideo = true;
            // Clearing the loaded state on start stops a second show, and listeners hear false
            // immediately.
            _loadedTag = null;
            SetIsLoaded(false);
        }

        private void HandleRewardVideoRewarded()
        {
            Debug.LogFormat("[MockAds] Video \"{0}\" On Completed", _watchingVideoID);
            Destroy(_screenBlocker);
            _showingVideo = false;
            if (_onVideoWatchResultSignal != null)
            {
                _onVideoWatchResultSignal.Dispatch(_watchingVideoID, true);
            }
            _watchingVideoID = null;
            if (ReloadAfterShown)
            {
                Load();
            }
        }

        private void HandleRewardVideoClosed()
        {
            Debug.Log("[MockAds] Video Closed");
            Destroy(_screenBlocker);
            _showingVideo = false;
            // Unlike the watched path, this one also needs a recorded ID, so a video shown with a
            // null ID reports no skipped result.
            if (_onVideoWatchResultSignal != null && _watchingVideoID != null)
            {
                Debug.LogFormat("[MockAds] Video \"{0}\" On Incomplete", _watchingVideoID);
                _onVideoWatchResultSignal.Dispatch(_watchingVideoID, false);
            }
            _watchingVideoID = null;
            if (ReloadAfterShown)
            {
                // Reloads with the null tag.
                Load();
            }
        }
    }
}
