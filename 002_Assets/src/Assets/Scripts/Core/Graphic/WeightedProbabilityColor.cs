using System;

namespace Assets.Scripts.Core.Graphic
{
    /// <summary>
    /// A colour offered with a weight, one option of a weighted random pick of a level background.
    /// Nothing picks from the options, so it holds no values.
    /// </summary>
    [Serializable]
    public class WeightedProbabilityColor
    {
    }
}
