using System;

namespace Assets.Scripts.Core.Dough.Rewarding
{
    /// <summary>
    /// A currency reward set, found by its reward ID and an optional special ID.
    /// </summary>
    [Serializable]
    public class CurrencyMultiReward
    {
        public string RewardID;
        public string SpecialID;
    }
}
