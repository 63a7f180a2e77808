using Assets.Scripts.Core.Dough;

namespace Assets.Scripts.Timers
{
    /// <summary>
    /// What the free currency window is opened with: the free amount and the multiplier a rewarded
    /// video gives. The offer timer that opens the window is not kept: the shop restarts it on the
    /// window's game event.
    /// </summary>
    public class FreeOfferContex
    {
        public CurrencyAmount Amount;
        public uint VideoMultiplier;

        public FreeOfferContex(CurrencyAmount amount, uint videoMultiplier, FreeOfferTimerController timer)
        {
            Amount = amount;
            VideoMultiplier = videoMultiplier;
        }
    }
}
