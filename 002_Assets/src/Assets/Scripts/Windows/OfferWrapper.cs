using System.Collections.Generic;
using Assets.Scripts.Core.Dough.Rewarding;
using static Assets.Scripts.Playfab.ServerSpecialOfferManager;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// What the special offer window is opened with from the offer button: the local offer that
    /// runs now (null when none does) and the offers the server sent.
    /// </summary>
    public class OfferWrapper
    {
        public RewardPack ActualOffer;
        public List<ServerSpecialOffer> ServerOffers;

        public OfferWrapper(RewardPack actualOffer, List<ServerSpecialOffer> serverOffers)
        {
            ActualOffer = actualOffer;
            ServerOffers = serverOffers;
        }
    }
}
