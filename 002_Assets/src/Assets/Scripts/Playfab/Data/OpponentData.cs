/*
 * Plain data record for a match opponent: identity, crowns, country, XP, opponent type, clan
 * details that default to empty strings, and the card setups.
 */
using System.Collections.Generic;
using Assets.Scripts.Screens.LevelScreen;

namespace Assets.Scripts.Playfab.Data
{
    public class OpponentData
    {
        public string PlayfabID;
        public string Name;
        public int Crowns;
        public string Country;
        public int XP;
        public OpponentType Type;

        //CLAN
        public string ClanName = string.Empty;
        public string ClanID = string.Empty;
        public string ClanOwner = string.Empty;
        public int ClanBadgeHash;

        public List<LevelCardSetup> Cards;
    }
}
