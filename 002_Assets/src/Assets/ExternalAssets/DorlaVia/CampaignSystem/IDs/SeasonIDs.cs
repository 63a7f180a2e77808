/*
 * Maps season enum values to string IDs and back, using one table whose positions match the enum's
 * integer values. ToString turns an ID into its string, and getIndex does the reverse lookup,
 * giving a position that can be cast back to SeasonIDs.ID. SeasonPresetID stores a chosen enum
 * value and copies its string into Value when the preset is not Custom. A Custom preset keeps a
 * hand-entered Value, and UpdateIDs reapplies the preset after deserialization so Value stays in
 * step with it.
 */
using System;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs
{
    public class SeasonIDs
    {
        /// <summary>
        /// Position equals the enum's integer value: Season7 is 7 and maps to "_season7". Slot 0 is
        /// null and stands for Custom. Any new enum member needs an entry at the same position.
        /// </summary>
        private static readonly string[] CampaignStrings =
        {
            null,
            "_season1",
            "_season2",
            "_season3",
            "_season4",
            "_season5",
            "_season6",
            "_season7",
            "_season8",
            "_season9",
            "_season10",
            "_season11",
            "_season12",
            "_season13",
            "_season14",
            "_season15",
            "_season16",
            "_season17",
            "_season18",
            "_season19",
            "_season20",
            "_season21",
            "_season22",
            "_season23",
            "_season24",
            "_season25",
            "_season26",
            "_season27",
            "_season28",
            "_season29",
            "_season30",
            "_season31",
            "_season32",
            "_season33",
            "_season34",
            "_season35",
            "_season36",
            "_season37",
            "_season38",
            "_season39",
            "_season40",
            "_season41",
            "_season42",
            "_season43",
            "_season44",
            "_season45",
            "_season46",
            "_season47",
            "_season48",
            "_season49",
            "_season50",
        };

        public static string ToString(ID campaignID)
        {
            int index = (int) campaignID;

            // Values beyond the table end yield null rather than an exception, so an enum member
            // without a table entry reads as no ID.
            if (index < CampaignStrings.Length)
            {
                return CampaignStrings[index];
            }

            return null;
        }

        /// <summary>
        /// Linear search of the table. "_season12" returns 12, which casts back to
        /// SeasonIDs.Season12. An unknown string returns -1. A null argument matches slot 0 and
        /// returns 0, the Custom position.
        /// </summary>
        public static int getIndex(string cmpString)
        {
            return Array.IndexOf(CampaignStrings, cmpString);
        }

        public enum ID
        {
            Custom,
            Season1,
            Season2,
            Season3,
            Season4,
            Season5,
            Season6,
            Season7,
            Season8,
            Season9,
            Season10,
            Season11,
            Season12,
            Season13,
            Season14,
            Season15,
            Season16,
            Season17,
            Season18,
            Season19,
            Season20,
            Season21,
            Season22,
            Season23,
            Season24,
            Season25,
            Season26,
            Season27,
            Season28,
            Season29,
            Season30,
            Season31,
            Season32,
            Season33,
            Season34,
            Season35,
            Season36,
            Season37,
            Season38,
            Season39,
            Season40,
            Season41,
            Season42,
            Season43,
            Season44,
            Season45,
            Season46,
            Season47,
            Season48,
            Season49,
            Season50,
        }
    }


    [Serializable]
    public class SeasonPresetID
    {
        [UnityEngine.SerializeField]
        private SeasonIDs.ID _presetID;
        public SeasonIDs.ID PresetID
        {
            get { return _presetID; }
            set
            {
                _presetID = value;

                // Custom keeps the current Value; every other preset overwrites it with the table
                // string.
                if (_presetID != SeasonIDs.ID.Custom)
                {
                    Value = SeasonIDs.ToString(_presetID);
                }
            }
        }

        public string Value;

        /// <summary>
        /// Self-assignment runs the setter, recomputing Value from a _presetID that Unity may have
        /// restored without calling the setter.
        /// </summary>
        public void UpdateIDs()
        {
            PresetID = PresetID;
        }
    }
}
