using System;
using System.Collections.Generic;
using PlayFab.Json;

namespace Assets.Scripts.Data.Multiplayer
{
    /// <summary>
    /// A clan as the leaderboard and the search list show it: name, flag, members, crowns and
    /// whether it is private.
    /// </summary>
    [Serializable]
    public class ClanSimpleData
    {
        public string ClanID;
        public string ClanName;
        public int ClanFlag;
        public string Owner;
        public int Members;
        public int ClanMaxMembers;
        public int Crowns;
        public bool Private;

        /// <summary>
        /// Reads a table of clans keyed by clan ID, one clan object per key. A clan without its
        /// own ID takes the key; values that are not objects are skipped.
        /// </summary>
        public static List<ClanSimpleData> ParseJSONClansTable(JsonObject table)
        {
            List<ClanSimpleData> clans = new List<ClanSimpleData>();
            if (table == null)
            {
                return clans;
            }

            foreach (KeyValuePair<string, object> pair in table)
            {
                JsonObject clanObject = pair.Value as JsonObject;
                if (clanObject == null)
                {
                    continue;
                }

                ClanSimpleData clan = JsonWrapper.DeserializeObject<ClanSimpleData>(JsonWrapper.SerializeObject(clanObject));
                if (clan == null)
                {
                    continue;
                }

                if (string.IsNullOrEmpty(clan.ClanID))
                {
                    clan.ClanID = pair.Key;
                }
                clans.Add(clan);
            }

            return clans;
        }
    }
}
