/*
 * Interstitial provider in which every interface member logs that the Unity Ads plugin is turned
 * off and then throws NotImplementedException. The two signal getters are included, so even a
 * subscription attempt throws. Keeping the component disabled makes AAdverts.Interstitial return
 * null instead of exposing it.
 */
using strange.extensions.signal.impl;
using UnityEngine;

namespace DorlaVia.Adverts.UnityAds
{
    public class UnityInterstitialAds : MonoBehaviour, IInterstitialAds
    {
        public string InterstitialId = "video";
        public int AvailabilityRefreshRate = 30;

        private int _availabilityCounter;

        #region Properties
        public Signal<bool> OnInterstitialLoadedChangeSignal { get { Debug.Log("[UnityAds] Plugin is turned off"); throw new System.NotImplementedException(); } }
        public Signal OnInterstitialClosedSignal { get { Debug.Log("[UnityAds] Plugin is turned off"); throw new System.NotImplementedException(); } }

        public void Load(string adTag = null) { Debug.Log("[UnityAds] Plugin is turned off"); throw new System.NotImplementedException(); }
        public bool ShowIfReady(string adTag = null) { Debug.Log("[UnityAds] Plugin is turned off"); throw new System.NotImplementedException(); }
        public void LoadAndShow(string adTag = null) { Debug.Log("[UnityAds] Plugin is turned off"); throw new System.NotImplementedException(); }

        public bool IsLoaded(string adTag = null) { Debug.Log("[UnityAds] Plugin is turned off"); throw new System.NotImplementedException(); }
        #endregion
    }
}
