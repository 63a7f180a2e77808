using System;

namespace DorlaVia.DataStructures.MinMax
{
    /// <summary>
    /// A range from Min to Max, set in the inspector (see MinMaxAttribute).
    /// </summary>
    [Serializable]
    public struct MinMaxPair
    {
        public float Min;
        public float Max;

        public MinMaxPair(float min, float max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// A random value from Min to Max, both included.
        /// </summary>
        public float RandomValue
        {
            get { return UnityEngine.Random.Range(Min, Max); }
        }

        public float Length()
        {
            return Max - Min;
        }
    }
}
