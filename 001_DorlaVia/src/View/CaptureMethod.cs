namespace DorlaVia.View
{
    /// <summary>
    /// Required method for capturing frame (texture, image,..) 
    /// </summary>
    public enum CaptureMethod
    {
        /// <summary>
        /// Reads the pixels on screen into a texture.
        /// </summary>
        ReadPixels,
        /// <summary>
        /// Renders into a render texture instead.
        /// </summary>
        RenderToTex,
    }
}
