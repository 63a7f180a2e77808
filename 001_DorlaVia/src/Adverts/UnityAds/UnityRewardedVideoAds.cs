/*
 * Rewarded-video provider in which every interface member logs that the Unity Ads plugin is turned
 * off and then throws NotImplementedException. This includes reading either signal, so keeping the
 * component disabled makes AAdverts.RewardedVideo return null instead of this provider.
 */
using strange.extensions.signal.impl;
using UnityEngine;

namespace DorlaVia.Adverts.UnityAds
{
    public class UnityRewardedVideoAds : MonoBehaviour, IRewardedVideoAds
    {
        public string VideoId = "rewardedVideo";
        public int AvailabilityRefreshRate = 30;

        private int _availabilityCounter;

        #region Properties
        public Signal<bool> OnVideoLoadedChangeSignal { get { Debug.Log("[UnityAds] Plugin is turned off"); throw new System.NotImplementedException(); } }
        public Signal<string, bool> OnVideoWatchResultSignal { get { Debug.Log("[UnityAds] Plugin is turned off"); throw new System.NotImplementedException(); } }

        public void Load(string adTag = null) { Debug.Log("[UnityAds] Plugin is turned off"); throw new System.NotImplementedException(); }
        public bool ShowIfReady(string uniqueVideoID, string adTag = null) { Debug.Log("[UnityAds] Plugin is turned off"); throw new System.NotImplementedException(); }

        public bool IsLoaded(string adTag = null) { Debug.Log("[UnityAds] Plugin is turned off"); throw new System.NotImplementedException(); }
        #endregion
    }
}
