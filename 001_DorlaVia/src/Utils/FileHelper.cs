using System;
using System.IO;

namespace DorlaVia.Utils
{
    /// <summary>
    /// File helpers.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// Null when the file can be opened for exclusive use; otherwise the error that opening it
        /// gave (it is missing, still being written, or held by someone else).
        /// </summary>
        public static Exception IsFileLocked(string path)
        {
            try
            {
                using (File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
            }
            catch (IOException e)
            {
                return e;
            }
            catch (UnauthorizedAccessException e)
            {
                return e;
            }

            return null;
        }
    }
}
