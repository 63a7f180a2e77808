using System;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Reward
{
    /// <summary>
    /// Saved record of one season reward, found by the reward's preset ID.
    /// </summary>
    [Serializable]
    public class SeasonRewardSO
    {
        [SerializeField]
        private string _id;

        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }
    }
}
