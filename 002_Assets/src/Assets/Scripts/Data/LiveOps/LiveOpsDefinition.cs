/*
 * Declares the data shapes for a live-ops event: the event definition with its race type and
 * mission list, reward tables of point thresholds, a progress update record, and single named
 * rewards. LiveOpsReward fills an Odin inspector dropdown for its Name from two currency entries
 * plus each ChestID name not in an ignore list.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Sirenix.OdinInspector;

namespace Assets.Scripts.Data.LiveOps
{
    public class LiveOpsDefinition
    {
        public string EventID;

        public PlayerClassTag RaceType;

        [TableList]
        public List<LiveOpsMission> Mission;
    }

    [System.Serializable]
    public class LiveOpsRewards
    {
        public List<string> Tiers;

        [TableList]
        public List<LiveOpsRewardEntry> ProgressRewards;

        [TableList]
        public List<LiveOpsRewardEntry> FinalRewards;
    }

    [System.Serializable]
    public class LiveOpsProgressUpdate
    {
        public int MissionBaseReward; //base * multiplier
        public int TotalChallengeReward; //challenges * multiplier
        public int PointsBefore;
    }

    [System.Serializable]
    public class LiveOpsRewardEntry
    {
        public int Points;
        public bool MainReward = false;
        public List<LiveOpsReward> Rewards;
    }

    [System.Serializable]
    public class LiveOpsReward
    {
        [ValueDropdown("RewardsItems", ExpandAllMenuItems = true)]
        public string Name;
        public int Amount;

        /// <summary>
        /// Builds the dropdown from label and stored value pairs: "Curr_Coins" shows in the menu
        /// but stores "CN", and a chest member X shows as "Chest_X" but stores the bare enum name
        /// X.
        /// </summary>
        static System.Collections.IEnumerable RewardsItems()
        {
            System.Collections.Generic.List<string> ignoreChest = new System.Collections.Generic.List<string>() {
                "Free",
                "Skull",
                "Tutorial",
                "Undefined"
            };

            var rewards = new ValueDropdownList<string>()
            {
                { "Curr_Coins", "CN" },
                { "Curr_Diamonds", "DM" }
            };
            // Free, Skull, Tutorial and Undefined are dropped by exact name match before the chest
            // items are made.
            var chests = System.Enum.GetNames(typeof(ChestID))
                .Where(x => !ignoreChest.Contains(x))
                .Select(x => new ValueDropdownItem<string>(string.Format("Chest_{0}", x), x));

            rewards.AddRange(chests.ToList());
            return rewards;
        }
    }
}
