// Stand-in for UnityEngine.WWW (Unity engine, the old web request): no request leaves the machine;
// a request succeeds at once with an empty body. The texture is a blank 8x8 one, as Unity hands out
// for data that is not an image.
using System;

namespace UnityEngine
{
    /// <summary>A web request that finishes at once, empty.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private const int BlankSize = 8;

        public WWW(string url) { }

        /// <summary>Null on success, else the error text (a request never fails here).</summary>
        public string error { get { return null; } }

        public override bool keepWaiting { get { return false; } }

        public Texture2D texture { get { return new Texture2D(BlankSize, BlankSize); } }

        /// <summary>Puts the downloaded image (blank) into the texture.</summary>
        public void LoadImageIntoTexture(Texture2D tex)
        {
            tex.width = BlankSize;
            tex.height = BlankSize;
        }

        public void Dispose() { }
    }
}
