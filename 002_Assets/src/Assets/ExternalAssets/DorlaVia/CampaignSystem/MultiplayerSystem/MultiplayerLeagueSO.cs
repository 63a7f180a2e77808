/*
 * Season save data whose matches are SoccerMatchSO records held in a serialized list.
 * WriteDefaults must run, or the list must come from deserialization, before AddMatch or any
 * lookup, since all of them use _matches directly. Matches can be looked up by position or by
 * their string ID.
 */
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem
{
    public class MultiplayerLeagueSO : ASeasonSO
    {
        [SerializeField]
        private List<SoccerMatchSO> _matches;

        internal List<SoccerMatchSO> Matches
        {
            get { return _matches; }
        }

        public override void WriteDefaults()
        {
            base.WriteDefaults();

            // Replaces any existing list, so calling this on populated data discards all saved
            // matches.
            _matches = new List<SoccerMatchSO>();
        }

        public override ASeasonMatchSO AddMatch()
        {
            SoccerMatchSO newMatch = new SoccerMatchSO();
            _matches.Add(newMatch);

            return newMatch;
        }

        public override ASeasonMatchSO GetMatch(int index)
        {
            // Positions at or past Count return null instead of throwing.
            if (index < _matches.Count) return _matches[index];
            else return null;
        }

        /// <summary>
        /// Linear scan that returns the first match whose ID equals matchID, or null if none does;
        /// duplicate IDs hide every later entry.
        /// </summary>
        public override ASeasonMatchSO GetMatch(string matchID)
        {
            for (int i = 0; i < _matches.Count; i++)
            {
                SoccerMatchSO soccerMatch = _matches[i];
                if (soccerMatch.ID == matchID) return soccerMatch;
            }

            return null;
        }

        public override int GetMatchCount()
        {
            return _matches.Count;
        }
    }
}
