using System;

namespace Assets.Scripts.Objects.LeveledCards.Stats
{
    /// <summary>
    /// A player card's stats, as an IPlayerStatsHolder holds them. Nothing in the build reads its
    /// members.
    /// </summary>
    [Serializable]
    public class PlayerStats
    {
    }
}
