/*
 * Defines achievements as unlockables that carry one ID per platform, group membership, claim and
 * just-unlocked flags, an arbitrary parameter and a requirement array, along with the set of
 * groups they can belong to.
 */
using System.Collections.Generic;
using DorlaVia.Unlockables.Requirements;

namespace DorlaVia.Unlockables.Achievements
{
	public enum AchievementGroup
    {
        All,
        AllLocked,
        GlobalOnDemandGroup1,
        GlobalOnDemandGroup2,
        GlobalOnDemandGroup3,
        GlobalOnDemandGroup4,
        Global_1STimerGroup,
        LevelEachFrameGroup,
        Level15FramesGroup,
        Level60FramesGroup,
        LevelEndGroup,
        /// <summary>
        /// Kept last, so its value is the count of the groups above it: All is 0 and LevelEndGroup
        /// is 10, which makes this 11.
        /// </summary>
        N_OF_GROUPS
    }

    public interface IAchievement : IUnlockable
    {
        List<AchievementGroup> Groups { get; set; }
        bool Claimed { get; set; }

        string ID { get; set; }
		string AndroidID { get; set; }
		string AmazonID { get; set; }
		string IosID { get; set; }
        string WebID { get; set; }

        object Param { get; set; }

        void Unlock();
        
		bool JustUnlockedFlag { get; set; }

		ARequirement[] Requirements { get; }

        bool IsClaimable();
    }
}
