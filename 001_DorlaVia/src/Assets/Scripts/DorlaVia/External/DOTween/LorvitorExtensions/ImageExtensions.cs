using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.DorlaVia.External.DOTween.LorvitorExtensions
{
    /// <summary>
    /// Small helpers for UI images that the tweens work with.
    /// </summary>
    public static class ImageExtensions
    {
        /// <summary>
        /// Sets only the alpha of the image's colour.
        /// </summary>
        public static void SetAlpha(this Image image, float alpha)
        {
            Color color = image.color;
            color.a = alpha;
            image.color = color;
        }
    }
}
