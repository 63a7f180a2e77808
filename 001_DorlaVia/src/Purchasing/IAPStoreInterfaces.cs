using System;
using UnityEngine.Purchasing;
using UnityEngine;

namespace DorlaVia.Purchasing
{
    // Wrapper so that each type serialized into the inspector can be identified
    [Serializable]
    public struct ProductID
    {
        /// <summary>
        /// Plain public string so Unity can serialize it in the inspector.
        /// </summary>
        public string ID;
    }
    /// <summary>
    /// Decides whether the reward is given at purchase or only after validation.
    /// </summary>
    public enum RewardingMethod {
        OnPurchased,
        OnValidated,
        AtUnityPurchased = OnPurchased,
        AtDorlaViaValidated = OnValidated,
        IMMEDIATELY = OnPurchased,
        VALIDATION = OnValidated
    }
}
