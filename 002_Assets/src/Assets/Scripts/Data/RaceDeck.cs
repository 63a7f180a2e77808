/*
 * Pairs a race tag with a card array, storing the array reference as given without copying it.
 */
using Assets.Scripts.Objects.LeveledCards.Presets;

namespace Assets.Scripts.Data
{
    public class RaceDeck
    {
        public PlayerClassTag Race;
        public CardID[] Cards;

        public RaceDeck(PlayerClassTag team, CardID[] cards)
        {
            Race = team;
            Cards = cards;
        }
    }
}
