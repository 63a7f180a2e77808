using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem
{
    /// <summary>
    /// Goals of the second and third star of a season's matches; the first star is the win.
    /// </summary>
    [CreateAssetMenu(fileName = "MatchStarsPreset", menuName = "DorlaVia/Presets/Match Stars Preset")]
    public class MatchStarsPreset : ScriptableObject
    {
        public StarRequirement Requrement1;
        public StarRequirement Requrement2;
    }
}
