using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using strange.extensions.signal.impl;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Reward
{
    /// <summary>
    /// Runtime view of one season reward. It holds the reward's saved record and reports its
    /// changes through ChangeSignal, which the owning season forwards as a global change.
    /// </summary>
    [Serializable]
    public abstract class ASeasonReward
    {
        private readonly Signal<ASeasonReward, CampaignRewardChangeType> _changeSignal = new Signal<ASeasonReward, CampaignRewardChangeType>();

        private SeasonRewardSO _seasonRewardSO;

        public Signal<ASeasonReward, CampaignRewardChangeType> ChangeSignal
        {
            get { return _changeSignal; }
        }

        /// <summary>
        /// Assigned by the season once the saved record exists; every assignment is reported as an
        /// explicit change.
        /// </summary>
        public SeasonRewardSO SeasonRewardSO
        {
            get { return _seasonRewardSO; }
            set
            {
                _seasonRewardSO = value;
                DispatchChangeSignal(CampaignRewardChangeType.Explicit);
            }
        }

        protected void DispatchChangeSignal(CampaignRewardChangeType changeType)
        {
            _changeSignal.Dispatch(this, changeType);
        }

        /// <summary>
        /// Links the reward's requirement to the data it watches in the campaigns manager.
        /// </summary>
        public abstract void LinkRequirementObjects(ACampaignsManager aCampaignsManager);
    }
}
