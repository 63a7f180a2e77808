namespace DorlaVia.Utils
{
    /// <summary>
    /// Small maths helpers.
    /// </summary>
    public static class MathHelper
    {
        /// <summary>
        /// Clamps the value to 0..1.
        /// </summary>
        public static float Saturate(float value)
        {
            return UnityEngine.Mathf.Clamp01(value);
        }

        public static long Min(long a, long b)
        {
            return System.Math.Min(a, b);
        }

        public static long Max(long a, long b)
        {
            return System.Math.Max(a, b);
        }

        /// <summary>
        /// Picks an index at random, each with the chance of its weight in the sum of the weights.
        /// Returns -1 (no pick) when there is nothing to pick from.
        /// </summary>
        public static int RandomWeighted(float[] weights)
        {
            var total = 0f;
            for (var i = 0; i < weights.Length; i++)
            {
                if (weights[i] > 0f)
                {
                    total += weights[i];
                }
            }

            if (total <= 0f)
            {
                return -1;
            }

            var pick = UnityEngine.Random.value * total;
            var last = -1;
            for (var i = 0; i < weights.Length; i++)
            {
                if (weights[i] <= 0f)
                {
                    continue;
                }

                last = i;
                if (pick < weights[i])
                {
                    return i;
                }

                pick -= weights[i];
            }

            return last;
        }
    }
}
