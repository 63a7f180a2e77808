/*
 * Holds the clan configuration tables, which give request limits per clan level and rarity and
 * donation limits per level, along with the runtime donation count and cached leaderboard and
 * donation data. Level lookups clamp the level into the table, so out-of-range levels reuse the
 * first or last row.
 */
using System;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Assets.Scripts.Data
{
    [Serializable]
    public class ClanDefinitionAndData
    {
        public int[] ConvertUnit;
        public int[][] Request;
        public int[] Donation;
        public string DonationMessage;

        public int ClanUnlockLevel = 6;
        
        public int Donated { get; set; }

        /// <summary>
        /// These are struct fields, so calling their methods through this field updates the stored
        /// cache in place.
        /// </summary>
        public CachedClanLeaderboard clanLeaderBoard;
        public CachedDonations donationsCached;
        
        public void CopyFrom(ClanDefinitionAndData source)
        {
            // The arrays are assigned by reference, so both instances then share the same tables.
            // Donated and the caches are not copied.
            ConvertUnit = source.ConvertUnit;
            Request = source.Request;
            Donation = source.Donation;
            DonationMessage = source.DonationMessage;
            ClanUnlockLevel = source.ClanUnlockLevel;
        }
        
        public int GetRequestRarityFilterFlagsAtClanLevel(int clanLevel)
        {
            int rFilter = 0;
            var limits = GetRequestLimitsByClanLevel(clanLevel);
            for (int i = 0; i < limits.Length; ++i)
            {
                if (limits[i] != 0)
                {
                    // Bit i is set when rarity index i has a nonzero limit. For example, limits
                    // {3,0,1} give 0b101, which is 5.
                    rFilter |= 1 << i;
                }
            }
            return rFilter;
        }

        public int GetRequestLimitByRarityAndClanLevel(PlayerRarityTag rarity, int clanLevel)
        {
            var limits = GetRequestLimitsByClanLevel(clanLevel);
            // The rarity is clamped as well, so a rarity index beyond the row reuses its last
            // column.
            return limits[Mathf.Clamp((int)rarity, 0, limits.Length - 1)];
        }
        
        public int[] GetRequestLimitsByClanLevel(int clanLevel)
        {
            return Request[Mathf.Clamp(clanLevel, 0, Request.Length - 1)];
        }

        public int GetDonationLimitByClanLevel(int clanLevel)
        {
            return Donation[Mathf.Clamp(clanLevel, 0, Donation.Length - 1)];
        }
    }
}
