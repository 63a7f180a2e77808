/*
 * Places where a card appears; None aliases Default and Deck aliases Album.
 */
namespace Assets.Scripts.Graphic.LeveledCards
{

    public enum CardPlace
    {
        Album,
        AfterLevel,
        Level,
        League,
        Clan,

        Default,

        None = Default,
        Deck = Album
    }
}
