/*
 * Simulates an interstitial network. Load waits a random virtual delay in a coroutine, then marks
 * the ad loaded under the tag it was requested with. ShowIfReady dims the screen with an overlay
 * and draws an IMGUI close button. Closing removes the overlay, dispatches the closed signal and
 * can reload. Both signals are created on first read, and each dispatch is skipped while its
 * signal was never requested.
 */
using UnityEngine;
using DorlaVia.DataStructures.MinMax;
using System.Collections;
using System;
using TMPro;
using strange.extensions.signal.impl;

namespace DorlaVia.Adverts.MockAds
{
    public class MockInterstitialAds : MonoBehaviour, IInterstitialAds
    {
        [Header("Loading")]
        public bool AutoPreload = true;
        public int AutoPreloadDelay = 5;
        public bool ReloadAfterShown = true;
        /// <summary>
        /// Range in seconds for the simulated load; each Load draws one RandomValue from it.
        /// </summary>
        [MinMax(0, 30)] public MinMaxPair VirtualLoadTime = new MinMaxPair(2, 10);

        private Signal<bool> _onInterstitialLoadedChangeSignal;
        public Signal<bool> OnInterstitialLoadedChangeSignal
        {
            get
            {
                if (_onInterstitialLoadedChangeSignal == null)
                {
                    _onInterstitialLoadedChangeSignal = new Signal<bool>();
                }
                return _onInterstitialLoadedChangeSignal;
            }
        }

        private Signal _onInterstitialClosedSignal;
        public Signal OnInterstitialClosedSignal
        {
            get
            {
                if (_onInterstitialClosedSignal == null)
                {
                    _onInterstitialClosedSignal = new Signal();
                }
                return _onInterstitialClosedSignal;
            }
        }

        /// <summary>
        /// IsLoaded is built from _adIsLoaded and _loadedTag, while _loadingTag holds the requested
        /// tag until the delayed load finishes.
        /// </summary>
        private bool _adIsLoaded;
        private string _loadedTag;
        private string _loadingTag;
        private GameObject _screenBlocker;

        private GUIStyle _debugStyle = new GUIStyle();
        private bool _loadingInterstitial;
        private bool _showingInterstitial;

        private void Start()
        {
            Debug.Log("[MockAds] Initializing Interstitial (not really :))");
            _debugStyle.normal.textColor = Color.white;
            _debugStyle.alignment = TextAnchor.MiddleCenter;
            // Integer arithmetic: a screen width of 1080 gives 14040 / 480 = 29.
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

        /// <summary>
        /// Converts screen percentages to pixels. For example, (3, 87, 94, 10) on 1080x1920 gives x
        /// 32.4, y 1670.4, width 1015.2 and height 192.
        /// </summary>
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
            if (_showingInterstitial)
            {
                GUI.depth = 100;

                // This button is the only caller of HandleOnAdClosed, so the mock interstitial
                // stays open until it is clicked.
                if (GUI.Button(NewRect(3, 87, 94, 10), "Close Interstitial", _debugStyle))
                {
                    HandleOnAdClosed();
                }
            }
        }

        private void OnDestroy()
        {
            if (_onInterstitialLoadedChangeSignal != null)
            {
                _onInterstitialLoadedChangeSignal.RemoveListenerAll();
                _onInterstitialLoadedChangeSignal = null;
            }
            if (_onInterstitialClosedSignal != null)
            {
                _onInterstitialClosedSignal.RemoveListenerAll();
                _onInterstitialClosedSignal = null;
            }
        }

        /// <summary>
        /// Ignored while a load is running, and a call for the tag already loaded only warns. A
        /// different tag starts a fresh load whose tag replaces the loaded one when it finishes.
        /// </summary>
        public void Load(string adTag = null)
        {
            if (_loadingInterstitial)
            {
                Debug.Log("[MockAds] Interstitial already Loading");
                return;
            }
            if (IsLoaded(adTag))
            {
                Debug.LogWarning("[MockAds] Interstitial already loaded");
                return;
            }

            _loadingInterstitial = true;
            _loadingTag = adTag;
            Debug.Log("[MockAds] Loading Interstitial");
            StartCoroutine(DelayedAdLoading(VirtualLoadTime.RandomValue));
        }

        public void LoadAndShow(string adTag = null)
        {
            throw new NotImplementedException();
        }

        public bool ShowIfReady(string adTag = null)
        {
            if(IsLoaded(adTag))
            {
                Debug.LogFormat("[MockAds] Showing Interstitial");
                HandleOnAdOpening();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Matches the tag exactly, null included: after Load("a") completes, IsLoaded("a") is true
        /// but IsLoaded() is false.
        /// </summary>
        public bool IsLoaded(string adTag = null) => _adIsLoaded && _loadedTag == adTag;

        private void SetIsLoaded(bool loaded)
        {
            _adIsLoaded = loaded;
            if (_onInterstitialLoadedChangeSignal != null)
            {
                // Sends IsLoaded() for the null tag, so listeners hear true only for an ad
                // requested without a tag.
                _onInterstitialLoadedChangeSignal.Dispatch(IsLoaded());
            }
        }

        private IEnumerator DelayedAdLoading(float time)
        {
            yield return new WaitForSeconds(time);
            // The tag and the loading flag are settled before SetIsLoaded, so listeners reacting
            // to the signal already see the new state.
            _loadedTag = _loadingTag;
            _loadingTag = null;
            _loadingInterstitial  = false;
            SetIsLoaded(true);
            Debug.LogFormat("[MockAds] Interstitial OnLoaded ({0})", IsLoaded());
        }

        private void HandleOnAdOpening()
        {
            Debug.Log("[MockAds] Interstitial Ad Opening");
            _screenBlocker = MockUtils.ShowBlockingOverlay(new Color(0, 0, 0, 0.7f));
            _showingInterstitial = true;
            // Clearing the tag and the loaded flag on open stops the same ad from being shown
            // twice, and listeners hear false at once.
            _loadedTag = null;
            SetIsLoaded(false);
        }

        private void HandleOnAdClosed()
        {
            Debug.Log("[MockAds] Interstitial Closed");
            Destroy(_screenBlocker);
            _showingInterstitial = false;
            if (_onInterstitialClosedSignal != null)
            {
                _onInterstitialClosedSignal.Dispatch();
            }
            if (ReloadAfterShown)
            {
                // Reloads with the null tag, whatever tag the shown ad used.
                Load();
            }
        }
    }
}
