namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs
{
    /// <summary>
    /// Maps match enum values to string keys; the array and enum must stay aligned one to one,
    /// with Custom at index 0 mapping to null.
    /// </summary>
    public class CampaignMatchIDs
    {
        private static readonly string[] CampaignMatchStrings =
        {
            null,
            "_cmat1",
            "_cmat2",
            "_cmat3",
            "_cmat4",
            "_cmat5",
            "_cmat6",
            "_cmat7",
            "_cmat8",
            "_cmat9",
            "_cmat10",
            "_cmat11",
            "_cmat12",
            "_cmat13",
            "_cmat14",
            "_cmat15",
            "_cmat16",
            "_cmat17",
            "_cmat18",
            "_cmat19",
            "_cmat20",
        };

        public static string ToString(ID campaignMatchID)
        {
            // Enum value is the array index, e.g. CampMatch5 is 5 and yields "_cmat5".
            int index = (int) campaignMatchID;

            if (index < CampaignMatchStrings.Length)
            {
                return CampaignMatchStrings[index];
            }

            return null;
        }

        public enum ID
        {
            Custom,
            CampMatch1,
            CampMatch2,
            CampMatch3,
            CampMatch4,
            CampMatch5,
            CampMatch6,
            CampMatch7,
            CampMatch8,
            CampMatch9,
            CampMatch10,
            CampMatch11,
            CampMatch12,
            CampMatch13,
            CampMatch14,
            CampMatch15,
            CampMatch16,
            CampMatch17,
            CampMatch18,
            CampMatch19,
            CampMatch20,
        }
    }
}
