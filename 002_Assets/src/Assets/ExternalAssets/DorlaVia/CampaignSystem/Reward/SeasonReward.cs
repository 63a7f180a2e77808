using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Reward
{
    /// <summary>
    /// A season reward keyed by its preset ID, unlocked by the stars of a season.
    /// </summary>
    [Serializable]
    public class SeasonReward : ASeasonReward
    {
        public CampaignRewardPresetID PresetID;
        public SeasonStarRequirement UnlockRequirement;

        /// <summary>
        /// A disabled or missing requirement links nothing. The requirement reports every recheck
        /// while it is met, and each one is passed on as Unlocked.
        /// </summary>
        public override void LinkRequirementObjects(ACampaignsManager aCampaignsManager)
        {
            if (UnlockRequirement == null)
            {
                return;
            }

            UnlockRequirement.OnUnlockEvent += OnRequirementUnlocked;
            UnlockRequirement.LinkToSourceObject(aCampaignsManager);
        }

        private void OnRequirementUnlocked()
        {
            DispatchChangeSignal(CampaignRewardChangeType.Unlocked);
        }
    }
}
