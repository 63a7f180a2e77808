using System;
using UnityEngine;

namespace Assets.Scripts.Core.Dough.Rewarding
{
    /// <summary>
    /// The kinds of reward an offer pack can hold.
    /// </summary>
    public class RewardType
    {
        public enum ID
        {
            Currency
        }
    }

    /// <summary>
    /// One item of an offer pack with the picture and background it is shown with.
    /// </summary>
    [Serializable]
    public class Reward
    {
        public RewardType.ID RewardType;
        public CurrencyAmount CurrencyAmount;
        public Sprite RewardSprite;
        public Color BackgroundColor = Color.white;
    }
}
