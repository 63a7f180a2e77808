/*
 * Renders the main camera into an off-screen texture whose width is the requested size and whose
 * height follows the screen's aspect ratio. It then copies that image into a readable texture,
 * blurs it and returns it as a centred sprite, after the camera target is cleared and the render
 * texture destroyed.
 */
using UnityEngine;

namespace Assets.External_Assets.Utils.screenshot
{
    public static class ScreenshotHelper
    {
        public static Sprite TakeScreenshot(int widthSize = 200, int blurRadius = 2, int blurIterations = 2)
        {
            var ar = (float)Screen.height / Screen.width;
            var width = widthSize;
            // Height is truncated: a 1920x1080 screen with width 200 gives ar 0.5625 and a height
            // of 112.
            var height = (int)(width * ar);
        
            var rt = new RenderTexture(width, height, 24, RenderTextureFormat.Default);
            Camera.main.targetTexture = rt;
            Camera.main.Render();
            // ReadPixels copies from the active render texture, so this must be set before the
            // read.
            RenderTexture.active = rt;
        
            var Image = new Texture2D(width, height, TextureFormat.RGB24, false);
            Image.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            Image.Apply();

            var linearBlur = new LinearBlur();
            Image = linearBlur.Blur(Image, blurRadius, blurIterations);
        
            RenderTexture.active = null;
            Camera.main.targetTexture = null;
            RenderTexture.active = null;
            Object.Destroy(rt);
            linearBlur.Dispose();
            linearBlur = null;
        
            var sprite = Sprite.Create(Image, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 1f);
            return sprite;
        }
    }
}
