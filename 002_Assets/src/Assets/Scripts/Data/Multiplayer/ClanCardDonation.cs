using System;

namespace Assets.Scripts.Data.Multiplayer
{
    /// <summary>
    /// A clan member's open card request: which card, how many were asked for, given and already
    /// claimed, and when the request expires (UTC timestamp in seconds).
    /// </summary>
    [Serializable]
    public class ClanCardDonation
    {
        public string UserID;
        public string CardID;
        public int Requested;
        public int Donated;
        public int Expire;
        public int Claimed;
    }
}
