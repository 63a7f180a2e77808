using UnityEngine;

namespace DorlaVia.DataStructures.MinMax
{
    /// <summary>
    /// Marks a MinMaxPair field with the limits the inspector lets its Min and Max take.
    /// </summary>
    public class MinMaxAttribute : PropertyAttribute
    {
        public readonly float MinLimit;
        public readonly float MaxLimit;

        public MinMaxAttribute(float minLimit, float maxLimit)
        {
            MinLimit = minLimit;
            MaxLimit = maxLimit;
        }
    }
}
