using UnityEngine;

namespace DorlaVia.Utils
{
    /// <summary>
    /// Blurs textures on the CPU with a box filter (used for the blurred screenshots behind
    /// windows).
    /// </summary>
    public static class BlurHelper
    {
        /// <summary>
        /// Returns a new blurred copy of the texture. Each iteration averages every pixel with its
        /// neighbours within blurRadius: with linearBlur in two passes (along the rows, then the
        /// columns), otherwise over the whole square around it.
        /// </summary>
        public static Texture2D Blur(Texture2D image, int blurRadius, int blurIterations, bool linearBlur)
        {
            var width = image.width;
            var height = image.height;
            var pixels = image.GetPixels();

            for (var i = 0; i < blurIterations; i++)
            {
                if (linearBlur)
                {
                    pixels = BoxPass(pixels, width, height, blurRadius, 0);
                    pixels = BoxPass(pixels, width, height, 0, blurRadius);
                }
                else
                {
                    pixels = BoxPass(pixels, width, height, blurRadius, blurRadius);
                }
            }

            var blurred = new Texture2D(width, height);
            blurred.SetPixels(pixels);
            blurred.Apply();
            return blurred;
        }

        private static Color[] BoxPass(Color[] source, int width, int height, int radiusX, int radiusY)
        {
            var result = new Color[source.Length];

            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    float r = 0f, g = 0f, b = 0f, a = 0f;
                    var count = 0;

                    for (var dy = -radiusY; dy <= radiusY; dy++)
                    {
                        var sy = y + dy;
                        if (sy < 0 || sy >= height)
                        {
                            continue;
                        }

                        for (var dx = -radiusX; dx <= radiusX; dx++)
                        {
                            var sx = x + dx;
                            if (sx < 0 || sx >= width)
                            {
                                continue;
                            }

                            var c = source[sy * width + sx];
                            r += c.r;
                            g += c.g;
                            b += c.b;
                            a += c.a;
                            count++;
                        }
                    }

                    result[y * width + x] = new Color(r / count, g / count, b / count, a / count);
                }
            }

            return result;
        }
    }
}
