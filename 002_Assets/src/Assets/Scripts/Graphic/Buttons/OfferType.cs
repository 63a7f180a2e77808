/*
 * Offer kinds: coin and diamond, card, and chest offers.
 */
namespace Assets.Scripts.Graphic.Buttons
{
    public enum OfferType
    {
        CoinsDiamonds,
        Cards,
        Chest
    }
}
