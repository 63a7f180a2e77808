using UnityEngine;

namespace DorlaVia.Helpers
{
    public class ScreenshotHelper
    {
        public ScreenshotHelper()
        {
        }

        /// <summary>
        /// Creates a screenshot texture, with the given resolution (width).
        /// Height will be derived from the given widths aspect ratio.
        /// </summary>
        public static Texture2D ToTextureWidth(int width = 200, CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            int height;

            // Full screen width keeps the exact screen height instead of a rounded ratio product.
            if (width == Screen.width)
            {
                height = Screen.height;
            }
            else
            {
                // Height follows the screen's aspect ratio, truncated toward zero: a 1080x1920
                // screen with width 200 gives 200 * 1.777… = 355.
                float widthHeightFactor = (float) Screen.height / (float) Screen.width;
                height = (int) (width * widthHeightFactor);
            }

            if (captureMethod == CaptureMethod.ReadPixelsMethod)
            {
                // ReadPixels copies from the currently active render target, so this path captures
                // whatever is bound at call time and performs no Apply on the result.
                var texture = new Texture2D(width, height, TextureFormat.RGB24, false);
                texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
                return texture;
            }

            if (captureMethod == CaptureMethod.RenderToTex)
            {
                // A 24-bit depth buffer lets each camera depth-test while rendering into the
                // shared target.
                RenderTexture rt = new RenderTexture(width, height, 24);

                Texture2D finalTexture = new Texture2D(width, height, TextureFormat.RGB24, false);

                // Cameras render in allCameras order onto one target, so later cameras draw over
                // earlier ones. Each camera's targetTexture is restored afterwards so it renders to
                // its original target again.
                for (int i = 0; i < Camera.allCameras.Length; i++)
                {
                    Camera _cam = Camera.allCameras[i];
                    RenderTexture originalTarget = _cam.targetTexture;
                    _cam.targetTexture = rt;
                    _cam.Render();
                    _cam.targetTexture = originalTarget;
                }

                // ReadPixels reads from RenderTexture.active, so the target must be bound before
                // reading, and Apply uploads the read pixels to the GPU.
                RenderTexture.active = rt;
                finalTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
                finalTexture.Apply();

                // reset
                RenderTexture.active = null;

                Object.Destroy(rt);
                return finalTexture;
            }
            // Reached for any capture method other than the two handled, so callers must check for
            // null.
            return null;
        }

        /// <summary>
        /// Creates a screenshot texture scaled by the given factor
        /// </summary>
        public static Texture2D ToTextureScale(float widthScale = 1f, CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            // A scale of exactly 1 passes the screen width through, so the exact-height branch is
            // used rather than a float round trip.
            if (widthScale == 1f)
            {
                return ToTextureWidth(Screen.width, captureMethod);
            }
            // The width is truncated, for example 1080 * 0.25 = 270. A small scale can yield zero
            // width.
            return ToTextureWidth((int) (Screen.width * widthScale), captureMethod);
        }

        /// <summary>
        /// Creates a screenshot texture with current screen dimensions.
        /// </summary>
        public static Texture2D ToTexture(CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            return ToTextureWidth(Screen.width, captureMethod);
        }

        /// <summary>
        /// Creates a screenshot texture with the given resolution,
        /// applying a blur onto it.
        /// </summary>
        public static Texture2D BlurredToTextureWidth(int width = 200, int blurRadius = 2, int blurIterations = 2, CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            Texture2D normalScreenshotTexture = ToTextureWidth(width, captureMethod);

            if (normalScreenshotTexture != null)
            {
                // The blur result replaces the captured texture. Whether the capture itself is
                // released is decided inside BlurHelper.
                normalScreenshotTexture = Utils.BlurHelper.Blur(normalScreenshotTexture, blurRadius: blurRadius, blurIterations: blurIterations, linearBlur: true);
            }
            return normalScreenshotTexture;
        }

        /// <summary>
        ///  Takes a SCALED screenshot texture and applies a blur onto it.
        /// </summary>
        public static Texture2D BlurredToTextureScale(float widthScale = 1f, int blurRadius = 2, int blurIterations = 2, CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            Texture2D screenshotTexture = ToTextureScale(widthScale, captureMethod);

            if (screenshotTexture != null)
            {
                screenshotTexture = Utils.BlurHelper.Blur(screenshotTexture, blurRadius: blurRadius, blurIterations: blurIterations, linearBlur: true);
            }
            return screenshotTexture;
        }

        /// <summary>
        ///  Takes a screenshot texture and applies a blur onto it.
        /// </summary>
        public static Texture2D BlurredToTexture(int blurRadius = 2, int blurIterations = 2, CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            Texture2D screenshotTexture = ToTexture(captureMethod);

            if (screenshotTexture != null)
            {
                screenshotTexture = Utils.BlurHelper.Blur(screenshotTexture, blurRadius: blurRadius, blurIterations: blurIterations, linearBlur: true);
            }

            return screenshotTexture;
        }

        /// <summary>
        ///  Takes a screenshot and converts it to a sprite object
        /// </summary>
        public static Sprite BlurredToSpriteWidth(int width = 200, int blurRadius = 2, int blurIterations = 2, CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            Texture2D screenshotTexture = BlurredToTextureWidth(width, blurRadius: blurRadius, blurIterations: blurIterations, captureMethod: captureMethod);

            if (screenshotTexture != null)
            {
                // The pivot is centred and pixelsPerUnit is 1, so one pixel maps to one world
                // unit.
                return Sprite.Create(screenshotTexture, new Rect(0.0f, 0.0f, screenshotTexture.width, screenshotTexture.height), new Vector2(0.5f, 0.5f), 1);
            }

            return null;
        }

        /// <summary>
        ///  Takes a SCALED screenshot and converts it to a sprite object
        /// </summary>
        public static Sprite BlurredToSpriteScale(float widthScale = 1f, int blurRadius = 2, int blurIterations = 2, CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            Texture2D screenshotTexture = BlurredToTextureScale(widthScale, blurRadius: blurRadius, blurIterations: blurIterations, captureMethod: captureMethod);

            if (screenshotTexture != null)
            {
                return Sprite.Create(screenshotTexture, new Rect(0.0f, 0.0f, screenshotTexture.width, screenshotTexture.height), new Vector2(0.5f, 0.5f), 1);
            }

            return null;
        }
        
        /// <summary>
        ///  Takes a screenshot and converts it to a sprite object,
        ///  using current screen dimensions.
        /// </summary>
        public static Sprite BlurredToSprite(int blurRadius = 2, int blurIterations = 2, CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            Texture2D screenshotTexture = BlurredToTexture(blurRadius: blurRadius, blurIterations: blurIterations, captureMethod: captureMethod);

            if (screenshotTexture != null)
            {
                return Sprite.Create(screenshotTexture, new Rect(0.0f, 0.0f, screenshotTexture.width, screenshotTexture.height), new Vector2(0.5f, 0.5f), 1);
            }

            return null;
        }
        
        /// <summary>
        ///  Takes a screenshot and converts it to a sprite object.
        /// </summary>
        public static Sprite ToSpriteWidth(int width = 200, CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            Texture2D screenshotTexture = ToTextureWidth(width, captureMethod: captureMethod);

            if (screenshotTexture != null)
            {
                return Sprite.Create(screenshotTexture, new Rect(0.0f, 0.0f, screenshotTexture.width, screenshotTexture.height), new Vector2(0.5f, 0.5f), 1);
            }

            return null;
        }

        /// <summary>
        /// Takes a SCALED screenshot and converts it to a sprite object.
        /// </summary>
        public static Sprite ToSpriteScale(float widthScale = 1f, CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            Texture2D screenshotTexture = ToTextureScale(widthScale, captureMethod: captureMethod);

            if (screenshotTexture != null)
            {
                return Sprite.Create(screenshotTexture, new Rect(0.0f, 0.0f, screenshotTexture.width, screenshotTexture.height), new Vector2(0.5f, 0.5f), 1);
            }

            return null;
        }

        /// <summary>
        /// Takes a screenshot and converts it to a sprite object,
        /// using current screen dimensions.
        /// </summary>
        public static Sprite ToSprite(CaptureMethod captureMethod = CaptureMethod.RenderToTex)
        {
            Texture2D screenshotTexture = ToTexture(captureMethod: captureMethod);

            if (screenshotTexture != null)
            {
                return Sprite.Create(screenshotTexture, new Rect(0.0f, 0.0f, screenshotTexture.width, screenshotTexture.height), new Vector2(0.5f, 0.5f), 1);
            }
            return null;
        }
    }
}
