using Assets.Scripts.Core.Dough;

namespace Assets.Scripts.Timers
{
    /// <summary>
    /// What the free currency window is opened with: the free amount, the multiplier a rewarded
    /// video gives, and the offer timer to restart once the reward is taken.
    /// </summary>
    public class FreeOfferContex
    {
        public CurrencyAmount Amount;
        public uint VideoMultiplier;
        public FreeOfferTimerController Timer;

        public FreeOfferContex(CurrencyAmount amount, uint videoMultiplier, FreeOfferTimerController timer)
        {
            Amount = amount;
            VideoMultiplier = videoMultiplier;
            Timer = timer;
        }
    }
}
