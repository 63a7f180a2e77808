using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem
{
    /// <summary>
    /// Saved state of one soccer match: the base id, unlock flag and stars, plus whether the match
    /// was already played.
    /// </summary>
    [Serializable]
    public class SoccerMatchSO : ASeasonMatchSO
    {
        [SerializeField]
        private bool _alreadyPlayed;

        public bool AlreadyPlayed
        {
            get { return _alreadyPlayed; }
            set { _alreadyPlayed = value; }
        }
    }
}
