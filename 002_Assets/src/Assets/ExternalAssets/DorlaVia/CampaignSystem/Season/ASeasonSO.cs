using System;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Reward;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Season
{
    /// <summary>
    /// Serializable saved state for one season: id, name, unlock and completion flags and the
    /// records of its rewards. The match saves are held by the concrete season type.
    /// </summary>
    [Serializable]
    public abstract class ASeasonSO : ISeasonSO
    {
        [SerializeField]
        private string _id;
        [SerializeField]
        private string _name;
        [SerializeField]
        private bool _unlocked;
        [SerializeField]
        private bool _completed;
        [SerializeField]
        private List<SeasonRewardSO> _rewards = new List<SeasonRewardSO>();

        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public List<SeasonRewardSO> Rewards
        {
            get { return _rewards; }
        }

        /// <summary>
        /// Unlock and Complete are raised only on a real transition, so repeated writes stay
        /// silent.
        /// </summary>
        public bool Unlocked
        {
            get { return _unlocked; }
            set
            {
                if (_unlocked != value)
                {
                    _unlocked = value;
                    if (ChangeEvent != null) ChangeEvent(CampaignSOChangeType.Unlock);
                }
            }
        }

        public bool Completed
        {
            get { return _completed; }
            set
            {
                if (_completed != value)
                {
                    _completed = value;
                    if (ChangeEvent != null) ChangeEvent(CampaignSOChangeType.Complete);
                }
            }
        }

        private event Action<CampaignSOChangeType> ChangeEvent;
        public Action<CampaignSOChangeType> OnChangeEvent { get { return ChangeEvent; } set { ChangeEvent = value; } }

        public abstract ASeasonMatchSO AddMatch();
        public abstract ASeasonMatchSO GetMatch(int index);
        public abstract ASeasonMatchSO GetMatch(string matchID);
        public abstract int GetMatchCount();

        /// <summary>
        /// Clears the flags and the reward records.
        /// </summary>
        public virtual void WriteDefaults()
        {
            _unlocked = false;
            _completed = false;
            _rewards = new List<SeasonRewardSO>();
        }

        /// <summary>
        /// Sum of the stored stars of every match, across all difficulties.
        /// </summary>
        public int NumOfUnlockedStars()
        {
            int stars = 0;
            int matchCount = GetMatchCount();
            for (int i = 0; i < matchCount; i++)
            {
                stars += GetMatch(i).Stars;
            }
            return stars;
        }

        /// <summary>
        /// Returns null when there is no record for this reward.
        /// </summary>
        public SeasonRewardSO GetRewardClaimed(string id)
        {
            for (int i = 0; i < _rewards.Count; i++)
            {
                if (_rewards[i].ID == id)
                {
                    return _rewards[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true only when the record was missing and has been added, which means the
        /// season has something new to save.
        /// </summary>
        public bool GetOrAddRewardClaimed(string id, out SeasonRewardSO seasonRewardSO)
        {
            seasonRewardSO = GetRewardClaimed(id);
            if (seasonRewardSO != null)
            {
                return false;
            }

            seasonRewardSO = new SeasonRewardSO();
            seasonRewardSO.ID = id;
            _rewards.Add(seasonRewardSO);
            return true;
        }

        /// <summary>
        /// Goes through the setters, so the flags raise their changes when they differ.
        /// </summary>
        public void Reset(string name, bool unlocked, bool completed)
        {
            Name = name;
            Unlocked = unlocked;
            Completed = completed;
        }
    }
}
