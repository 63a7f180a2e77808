/*
 * Change reports are translated in two steps: a saved object's change type becomes its runtime
 * campaign or match type, and each runtime type, like a reward's, becomes one
 * CampaignGlobalChangeType. In every switch, any member without its own case falls to default and
 * comes out as Explicit. A member added to a source enum is therefore reported as Explicit until a
 * case is written for it. Listeners that treat Explicit as a full recheck, such as the total star
 * requirement, still react to it.
 */
namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType
{
    /// <summary>
    /// Converts the change types of the saved objects, matches, seasons and rewards into the type
    /// of the level above. Members are matched by meaning, not by number, because the enums number
    /// their members differently.
    /// </summary>
    public static class CampaignChangeTypeExtensions
    {
        /// <summary>
        /// Unlock, Complete, Stars and ClaimReward keep their names across the two enums; for
        /// example, CampaignSOChangeType.Stars gives CampaignChangeType.Stars.
        /// </summary>
        public static CampaignChangeType ToCampaignType(this CampaignSOChangeType changeType)
        {
            switch (changeType)
            {
                case CampaignSOChangeType.Unlock:
                    return CampaignChangeType.Unlock;
                case CampaignSOChangeType.Complete:
                    return CampaignChangeType.Complete;
                case CampaignSOChangeType.Stars:
                    return CampaignChangeType.Stars;
                case CampaignSOChangeType.ClaimReward:
                    return CampaignChangeType.ClaimReward;
                default:
                    return CampaignChangeType.Explicit;
            }
        }

        /// <summary>
        /// A match's Unlock becomes LockStateChanged, so later steps see it under that name.
        /// </summary>
        public static CampaignMatchChangeType ToCampaignMatchType(this CampMatchSOChangeType changeType)
        {
            switch (changeType)
            {
                case CampMatchSOChangeType.Unlock:
                    return CampaignMatchChangeType.LockStateChanged;
                case CampMatchSOChangeType.Stars:
                    return CampaignMatchChangeType.Stars;
                case CampMatchSOChangeType.Reset:
                    // A reset writes the lock state and the stars at once.
                    return CampaignMatchChangeType.All;
                default:
                    return CampaignMatchChangeType.Explicit;
            }
        }

        /// <summary>
        /// A campaign's Stars change maps to SeasonStars, not to TotalStars; no case in this class
        /// produces TotalStars.
        /// </summary>
        public static CampaignGlobalChangeType ToCampaignGlobalType(this CampaignChangeType changeType)
        {
            switch (changeType)
            {
                case CampaignChangeType.Unlock:
                    return CampaignGlobalChangeType.CampaignUnlock;
                case CampaignChangeType.Complete:
                    return CampaignGlobalChangeType.CampaignCompleted;
                case CampaignChangeType.Stars:
                    return CampaignGlobalChangeType.SeasonStars;
                case CampaignChangeType.ClaimReward:
                    return CampaignGlobalChangeType.RewardClaimed;
                default:
                    return CampaignGlobalChangeType.Explicit;
            }
        }

        /// <summary>
        /// Together with the mapping above, a match reset travels Reset, then All, then DataReset.
        /// </summary>
        public static CampaignGlobalChangeType ToCampaignGlobalType(this CampaignMatchChangeType changeType)
        {
            switch (changeType)
            {
                case CampaignMatchChangeType.LockStateChanged:
                    return CampaignGlobalChangeType.MatchUnlock;
                case CampaignMatchChangeType.Stars:
                    return CampaignGlobalChangeType.MatchStars;
                case CampaignMatchChangeType.All:
                    return CampaignGlobalChangeType.DataReset;
                default:
                    return CampaignGlobalChangeType.Explicit;
            }
        }

        /// <summary>
        /// Claimed gives RewardClaimed, the same global type as a campaign's ClaimReward, so the
        /// type alone does not show which of the two sent it.
        /// </summary>
        public static CampaignGlobalChangeType ToCampaignGlobalType(this CampaignRewardChangeType changeType)
        {
            switch (changeType)
            {
                case CampaignRewardChangeType.Unlocked:
                    return CampaignGlobalChangeType.RewardUnlocked;
                case CampaignRewardChangeType.Claimed:
                    return CampaignGlobalChangeType.RewardClaimed;
                default:
                    return CampaignGlobalChangeType.Explicit;
            }
        }
    }
}
