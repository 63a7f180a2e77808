/*
 * Soccer-specific match data: opponent, cards, difficulty, level objects and AI preset, with its
 * save state reached through a typed view of the base MatchSO.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using UnityEngine;
using System;
using DorlaVia.Saving;
using Assets.Scripts.Data;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LevelObjects;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.Utils;
using System.Collections.Generic;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem {
    [System.Serializable]
    public class SoccerMatch : ASeasonMatch {
        public string OpponentName;
        public CampaignOpponent[] OpponentCards;
        public MatchDifficulties Difficulties;
        public int OpponentCount = 1;
        public int OpponentQuality = 100;
        public List<LevelObjectID> LevelObjects = new List<LevelObjectID>();
        public AIPreset AIPreset = AIPreset.Default();

        public SoccerMatch() : base() {

        }

        public bool AlreadyPlayed {
            get { return CustomMatchSO.AlreadyPlayed; }
            set { CustomMatchSO.AlreadyPlayed = value; }
        }

        /// <summary>
        /// Casts MatchSO, which ASeason.Initialize fills from the season save; a MatchSO of another
        /// type throws InvalidCastException, and a null one makes AlreadyPlayed throw
        /// NullReferenceException.
        /// </summary>
        [SerializeField]
        public SoccerMatchSO CustomMatchSO {
            get { return (SoccerMatchSO)MatchSO; }
            set { MatchSO = value; }
        }
    }
}
