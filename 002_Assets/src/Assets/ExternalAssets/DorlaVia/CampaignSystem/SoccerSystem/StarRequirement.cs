using System;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem
{
    /// <summary>
    /// Goal for one extra star of a match: the kind of goal and its value, e.g.
    /// MaxPlayersEliminated with 2 means losing at most two cards.
    /// </summary>
    [Serializable]
    public class StarRequirement
    {
        public Requirement RequirementType;
        public int RequirementValue;

        public enum Requirement
        {
            Win,
            MinScoredGoals,
            MaxOpponentGoals,
            MaxPlayersEliminated,
        }
    }
}
