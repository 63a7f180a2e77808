/*
 * Caches a clan card donation list with the Time.time at which it was stored, so the list can be
 * reused until it is marked dirty or 30 seconds pass.
 */
using System.Collections.Generic;
using Assets.Scripts.Data.Multiplayer;
using UnityEngine;

namespace Assets.Scripts.Data
{
    public struct CachedDonations
    {
        private float TimeStamp;
        private bool Dirty;
        public List<ClanCardDonation> Donations;

        public bool IsValid()
        {
            // Example: data stored at Time.time 100 stays valid through 130 seconds. A null list
            // is never valid.
            return Donations != null && !Dirty && (TimeStamp + 30f >= Time.time);
        }

        public void SetCatchData(List<ClanCardDonation> donations)
        {
            Dirty = false;
            TimeStamp = Time.time;
            Donations = donations;
        }

        public void SetDirty(bool dirty = true)
        {
            Dirty = dirty;
        }
    }
}
