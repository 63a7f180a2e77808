using System;
using UnityEngine;

namespace Assets.Scripts.Core.Graphic
{
    /// <summary>
    /// A colour offered with a weight, one option of a weighted random pick.
    /// </summary>
    [Serializable]
    public class WeightedProbabilityColor
    {
        public Color Color = Color.white;
        public float Weight = 1f;
    }
}
