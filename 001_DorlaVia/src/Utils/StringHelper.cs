using System.Text;

namespace DorlaVia.Utils
{
    /// <summary>
    /// Shared string helpers.
    /// </summary>
    public static class StringHelper
    {
        private static readonly StringBuilder _stringBuilder = new StringBuilder(256);

        /// <summary>
        /// One builder shared on the main thread, to build short texts without new allocations;
        /// the caller clears it before use and takes its string before anything else uses it.
        /// </summary>
        public static StringBuilder StringBuilder
        {
            get { return _stringBuilder; }
        }
    }
}
