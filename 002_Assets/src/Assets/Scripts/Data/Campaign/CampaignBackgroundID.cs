/*
 * Selects a campaign backdrop; Default is 0, so an unset field picks it.
 */
namespace Assets.Scripts.Data.Campaign
{
    public enum CampaignBackgroundID
    {
        Default,
        City,
        Forest,
        Mountains,
        Desert,
        Dungeon,
        Lava,
        Swamp,
        Graveyard,
    }
}
