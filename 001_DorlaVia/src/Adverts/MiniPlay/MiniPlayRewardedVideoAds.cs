/*
 * Rewarded-video provider in which every member, including both signal getters, logs that the
 * AdMob plugin is turned off and then throws NotImplementedException.
 */
using strange.extensions.signal.impl;
using UnityEngine;

namespace DorlaVia.Adverts.MiniPlay
{
    public class MiniPlayRewardedVideoAds : MonoBehaviour, IRewardedVideoAds
    {
        public string ProductionAdTag;
        public bool UseDebugAdTagInDevelopment = true;

        #region Properties
        /// <summary>
        /// Because even reading a signal throws, keeping this component disabled makes
        /// AAdverts.RewardedVideo return null instead of exposing it.
        /// </summary>
        public Signal<bool> OnVideoLoadedChangeSignal { get { Debug.Log("[AdMob] Plugin is turned off"); throw new System.NotImplementedException(); } }
        public Signal<string, bool> OnVideoWatchResultSignal { get { Debug.Log("[AdMob] Plugin is turned off"); throw new System.NotImplementedException(); } }

        public void Load(string adTag = null) { Debug.Log("[AdMob] Plugin is turned off"); throw new System.NotImplementedException(); }
        public bool ShowIfReady(string uniqueVideoID, string adTag = null) { Debug.Log("[AdMob] Plugin is turned off"); throw new System.NotImplementedException(); }

        public bool IsLoaded(string adTag = null) { Debug.Log("[AdMob] Plugin is turned off"); throw new System.NotImplementedException(); }
        #endregion
    }
}
