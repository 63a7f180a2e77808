using System;
using UnityEngine;

namespace Assets.Scripts.Core.Graphic
{
    /// <summary>
    /// A sprite offered with a weight, one option of a weighted random pick.
    /// </summary>
    [Serializable]
    public class WeightedProbabilitySprite
    {
        public Sprite Sprite;
        public float Weight = 1f;
    }
}
