using System;

namespace GoogleMobileAds.Common
{
    using Api;

    /// <summary>
    /// Dummy client to prevent crashing Unity Editor.
    /// </summary>
    public class RewardedAdDummyClient : IRewardedAdClient
    {
        /// <summary>
        /// These events exist to satisfy IRewardedAdClient but are never raised here, so listeners
        /// get no load, close or reward callbacks.
        /// </summary>
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdErrorEventArgs> OnAdFailedToLoad;
        public event EventHandler<AdErrorEventArgs> OnAdFailedToShow;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<Reward> OnUserEarnedReward;
        
        // Creates a RewardedAd.
        public void CreateRewardedAd(string adUnitId)
        {
        }

        // Loads a RewardedAd.
        public void LoadAd(AdRequest request)
        {
        }

        // Determines whether the reward-based video ad has loaded.
        public bool IsLoaded()
        {
            // Always reports loaded so callers go on to Show, which does nothing and grants no
            // reward.
            return true;
        }

        // Presents the reward-based video ad.
        public void Show()
        {
        }

        /// <summary>
        /// Returns the mediation adapter class name.
        /// </summary>
        public string MediationAdapterClassName()
        {
            // No mediation adapter is used here, so callers always get null.
            return null;
        }

        public void SetServerSideVerificationOptions(ServerSideVerificationOptions serverSideVerificationOptions)
        {
        }
    }
}
