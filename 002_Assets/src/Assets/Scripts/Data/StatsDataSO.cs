/*
 * Saved counters for match results, goals, chests, revives, videos and promo displays, with
 * derived totals. Setting MatchesWonMultiplayer dispatches SignalChestWonMatches on every
 * assignment, including the reset in WriteDefaults. WriteDefaults leaves TimerMatchesPlayed,
 * LastChestTimeTicks, MatchesPlayedLeague, TournamentHistories, ChestSkullsAdded and both chance
 * fields unchanged.
 */
using System.Collections.Generic;
using Assets.Scripts.Playfab.Data;
using DorlaVia.Saving;
using DorlaVia.Server.Playfab;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Data
{
    //This class manage SAVED stats data that fields manipulate outside of it. Please refer to PlayerStatsController for data that's compiled outside, but read from here.
    public class StatsDataSO : ASaveObject
    {
        public int MatchesPlayedMultiplayer;
        [SerializeField]
        private int _matchesWonMultiplayer;
        public int MatchesLostMultiplayer;
        public int MatchesTiedMultiplayer;
        public int MatchesPlayedCampaign;
        public int MatchesWonCampaign;
        public int MatchesLostCampaign;
        public int CardUpgraded;
        public int ScoredGoals;
        public int ReceivedGoals;
        public int LabExperiments;
        public int TimerMatchesPlayed;
        public int ChestStars;
        public int ChestSkulls;

        public long LastChestTimeTicks;

        public int NumOfRevives;

        public int MatchesPlayedLeague;
        public int ScoredGoalsLeague;
        public int ReceivedGoalsLeague;

        public int RewardedVideosWatched;

        public PlayfabManager.TournamentsHistory TournamentHistories;

        [SerializeField]
        private int _matchesWonLeague;

        public List<CrossPromoInfo> NumOfShowedPromo;

        public int MAX_PROMO_SHOW = 2;          // The max times this promo should be shown each user

        public int SHOP_CHANCE = 20;
        public int AFTERLEVEL_CHANCE = 15;

        public int ChestSkullsAdded;

        public int MatchesPlayedTotal
        {
            // League counters are kept separately and are not part of this total.
            get { return MatchesPlayedMultiplayer + MatchesPlayedCampaign; }
        }

        public int MatchesWonMultiplayer
        {
            get { return _matchesWonMultiplayer; }
            set
            {
                _matchesWonMultiplayer = value;
                // Fires on every assignment, even when the value is the same or lower.
                AddBriefcaseMatchWon();
            }
        }

        public int MatchesWonTotal
        {
            get { return MatchesWonMultiplayer + MatchesWonCampaign; }
        }

        public int MatchesLostTotal { get { return MatchesLostMultiplayer + MatchesLostCampaign; } }

        public int MatchesWonLeague {
            get { return _matchesWonLeague; }
            set { _matchesWonLeague = value; }
        }

        private readonly Signal _signalChestWonMatches = new Signal();

        public Signal SignalChestWonMatches
        {
            get { return _signalChestWonMatches; }
        }

        public override void WriteDefaults()
        {
            MatchesPlayedMultiplayer = 0;
            // Goes through the property, so resetting defaults also dispatches the chest signal.
            MatchesWonMultiplayer = 0;
            MatchesLostMultiplayer = 0;
            MatchesTiedMultiplayer = 0;
            MatchesPlayedCampaign = 0;
            MatchesWonCampaign = 0;
            MatchesLostCampaign = 0;
            MatchesWonLeague = 0;
            ScoredGoalsLeague = 0;
            ReceivedGoalsLeague = 0;
            CardUpgraded = 0;
            ScoredGoals = 0;
            ReceivedGoals = 0;
            LabExperiments = 0;
            ChestStars = 0;
            ChestSkulls = 0;
            NumOfRevives = 0;

            MAX_PROMO_SHOW = 2;      // The max times this promo should be shown each user
            // Replaces the list, dropping every stored promo count.
            NumOfShowedPromo = new List<CrossPromoInfo>();

            RewardedVideosWatched = 0;
        }

        private void AddBriefcaseMatchWon()
        {
            _signalChestWonMatches.Dispatch();
        }
    }
}
