/*
 * Saved progress for one soccer season: the match save objects, the index of the last claimed
 * reward for each difficulty, and a reset counter. _matches is created only by WriteDefaults or by
 * serialization, so AddMatch, GetMatch and GetMatchCount need one of those to have happened first.
 * Changing a claimed-reward value raises OnChangeEvent with ClaimReward, and the owning
 * SoccerSeason passes that on as its own signals.
 */
using System;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem
{
    public class SoccerSeasonSO : ASeasonSO
    {
        [SerializeField]
        private List<SoccerMatchSO> _matches;

        /// <summary>
        /// Indexed by difficulty. Missing entries count as 0 claimed.
        /// </summary>
        private List<int> _lastRewardClaimedAtDifficulty = new List<int>();

        public int ResetCount { get; set; }

        internal List<SoccerMatchSO> Matches
        {
            get
            {
                return _matches;
            }
        }

        public void SetLastRewardClaimedAtDifficulty(int chests, int difficulty)
        {
            // The list is padded so the index exists. With an empty list and difficulty 2, three
            // zeros are added.
            while ((_lastRewardClaimedAtDifficulty.Count <= difficulty))
            {
                _lastRewardClaimedAtDifficulty.Add(0);
            }

            // The event fires only when the value actually changes, so storing the same count
            // again raises nothing.
            if (chests != _lastRewardClaimedAtDifficulty[difficulty])
            {
                _lastRewardClaimedAtDifficulty[difficulty] = chests;

                if (OnChangeEvent != null)
                {
                    OnChangeEvent(CampaignSOChangeType.ClaimReward);
                }
            }
        }

        public int GetLastRewardClaimedAtDifficulty(int difficulty)
        {
            // The result is 0 when the list is null or the difficulty was never written.
            if (_lastRewardClaimedAtDifficulty == null || _lastRewardClaimedAtDifficulty.Count <= difficulty)
            {
                return 0;
            }
            return _lastRewardClaimedAtDifficulty[difficulty];
        }

        public override void WriteDefaults()
        {
            base.WriteDefaults();

            _matches = new List<SoccerMatchSO>();
            _lastRewardClaimedAtDifficulty = new List<int>();
        }

        public override ASeasonMatchSO AddMatch()
        {
            var match = new SoccerMatchSO();

            _matches.Add(match);

            return match;
        }

        /// <summary>
        /// An index past the end returns null instead of throwing.
        /// </summary>
        public override ASeasonMatchSO GetMatch(int index)
        {
            if (index < _matches.Count)
            {
                return _matches[index];
            }
            return null;
        }

        /// <summary>
        /// A linear search where the first match with an equal ID wins, returning null when none
        /// matches.
        /// </summary>
        public override ASeasonMatchSO GetMatch(string matchID)
        {
            for (int i = 0; i < _matches.Count; i++)
            {
                var match = _matches[i];
                if (match.ID == matchID)
                {
                    return match;
                }
            }
            return null;
        }

        public override int GetMatchCount()
        {
            return _matches.Count;
        }
    }
}
