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
            return value < 0f ? 0f : value > 1f ? 1f : value;
        }
    }
}
