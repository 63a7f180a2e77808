/*
 * Serializable pairing of a campaign background ID with the sprite shown for it.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Data.Campaign;

namespace Assets.Scripts.SoccerMatchManager
{
    [System.Serializable]
    public class CampaignBackgroundDefinition
    {
        public CampaignBackgroundID ID;
        public Sprite BackgroundSprite;
    }
}
