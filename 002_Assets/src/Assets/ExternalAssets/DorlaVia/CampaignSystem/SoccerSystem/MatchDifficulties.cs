using System;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem
{
    /// <summary>
    /// Per-difficulty settings of a soccer match. Difficulty now scales the opponent from the
    /// season's quality figures, so nothing is read from here.
    /// </summary>
    [Serializable]
    public class MatchDifficulties
    {
    }
}
