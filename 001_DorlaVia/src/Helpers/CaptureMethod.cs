/*
 * Two capture methods; ReadPixelsMethod is an alias that shares ReadPixels' value.
 */
namespace DorlaVia.Helpers
{
    public enum CaptureMethod { ReadPixels, RenderToTex, ReadPixelsMethod = ReadPixels }
}
