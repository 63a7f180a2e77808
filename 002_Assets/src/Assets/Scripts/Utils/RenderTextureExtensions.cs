/*
 * Copies a render texture's pixels into a new Texture2D of the given format, briefly making it the
 * active render texture and then restoring whatever was active before.
 */
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public static class RenderTextureExtensions
    {
        public static Texture2D BakeToTexture2D(this RenderTexture rt, TextureFormat format, bool mipChain = false)
        {
            var previous = RenderTexture.active;
            
            RenderTexture.active = rt;
            var bakedTexture = new Texture2D(rt.width, rt.height, format, mipChain);
            bakedTexture.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
            bakedTexture.Apply();

            RenderTexture.active = previous;
            return bakedTexture;
        }
    }
}
