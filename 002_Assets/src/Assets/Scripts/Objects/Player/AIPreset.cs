using System;

namespace Assets.Scripts.Objects.Player
{
    /// <summary>
    /// How a bot's card is played. The AI grows stronger with the matches the player has played,
    /// by AIBoostIncrement percent per match up to MatchThreshold matches.
    /// </summary>
    [Serializable]
    public class AIPreset
    {
        public static int MatchThreshold = 10;
        public static int AIBoostIncrement = 2;

        public static AIPreset Default()
        {
            return new AIPreset();
        }
    }
}
