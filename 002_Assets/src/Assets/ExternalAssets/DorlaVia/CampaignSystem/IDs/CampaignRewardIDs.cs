/*
 * Maps reward enum values to short string IDs through a lookup table indexed by the enum's integer
 * value. CampaignRewardPresetID wraps one such enum, copying the mapped string into Value whenever
 * a non-Custom preset is assigned. Custom keeps whatever Value already holds, and UpdateIDs reruns
 * the setter so Value matches a preset restored by serialization.
 */
using System;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs
{
    public class CampaignRewardIDs
    {
        /// <summary>
        /// Slot i holds the string for the enum member whose integer value is i, so Reward3 (3)
        /// maps to "_rwd3". Slot 0 is null for Custom. Adding an enum member needs a matching entry
        /// here at the same position.
        /// </summary>
        private static readonly string[] CampaignRewardStrings =
        {
            null,
            "_rwd1",
            "_rwd2",
            "_rwd3",
            "_rwd4",
            "_rwd5",
            "_rwd6",
            "_rwd7",
            "_rwd8",
            "_rwd9",
            "_rwd10",
            "_rwd11",
            "_rwd12",
            "_rwd13",
            "_rwd14",
            "_rwd15",
            "_rwd16",
            "_rwd17",
            "_rwd18",
            "_rwd19",
        };

        public static string ToString(ID campaignRewardID)
        {
            int index = (int) campaignRewardID;

            // Integer values past the end of the table return null instead of throwing, e.g. an
            // enum member added without a table entry.
            if (index < CampaignRewardStrings.Length)
            {
                return CampaignRewardStrings[index];
            }

            return null;
        }

        public enum ID
        {
            Custom,
            Reward1,
            Reward2,
            Reward3,
            Reward4,
            Reward5,
            Reward6,
            Reward7,
            Reward8,
            Reward9,
            Reward10,
            Reward11,
            Reward12,
            Reward13,
            Reward14,
            Reward15,
            Reward16,
            Reward17,
            Reward18,
            Reward19,
        }
    }
    
    [Serializable]
    public class CampaignRewardPresetID
    {
        [UnityEngine.SerializeField]
        private CampaignRewardIDs.ID _presetID;
        public CampaignRewardIDs.ID PresetID
        {
            get { return _presetID; }
            set
            {
                _presetID = value;

                // Custom leaves Value untouched, so a hand-typed ID survives; any other preset
                // replaces Value with its table string.
                if (_presetID != CampaignRewardIDs.ID.Custom)
                {
                    Value = CampaignRewardIDs.ToString(_presetID);
                }
            }
        }

        public string Value;

        public void UpdateIDs()
        {
            PresetID = PresetID;
        }
    }

}
