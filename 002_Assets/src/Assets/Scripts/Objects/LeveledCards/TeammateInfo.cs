/*
 * A plain holder that pairs a card ID with a value and the stat type it applies to.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;

namespace Assets.Scripts.Objects.LeveledCards
{
    public class TeammateInfo
    {
        public CardID ID;
        public int Value;
        public StatsType Stat;

        public TeammateInfo(CardID id, int value, StatsType stat)
        {
            ID = id;
            Value = value;
            Stat = stat;
        }
    }
}
