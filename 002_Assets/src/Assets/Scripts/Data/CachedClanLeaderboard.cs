/*
 * Caches a clan leaderboard list with the Time.time at which it was stored, so the list can be
 * reused until it is marked dirty or two minutes pass. As a struct, it keeps its state only when
 * called on a stored field, not on a copy.
 */
using System.Collections.Generic;
using Assets.Scripts.Data.Multiplayer;
using UnityEngine;

namespace Assets.Scripts.Data
{
    public struct CachedClanLeaderboard
    {
        private float TimeStamp;
        private bool Dirty;
        public List<ClanSimpleData> Clans;

        public bool IsValid()
        {
            // Example: data stored at Time.time 100 stays valid through 220 seconds. A null list
            // is never valid.
            return Clans != null && !Dirty && (TimeStamp + 2*60f >= Time.time);
        }

        public void SetCatchData(List<ClanSimpleData> clans)
        {
            Dirty = false;
            TimeStamp = Time.time;
            Clans = clans;
        }

        public void SetDirty(bool dirty = true)
        {
            Dirty = dirty;
        }
    }
}
