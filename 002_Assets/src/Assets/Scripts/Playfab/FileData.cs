using System;
using PlayFab.EntityModels;

namespace Assets.Scripts.Playfab
{
    /// <summary>
    /// One entity file of a group as the client holds it: its text content and the server's
    /// metadata (checksum, size, download url) of the version that the content belongs to.
    /// </summary>
    [Serializable]
    public class FileData
    {
        public string Data;
        public GetFileMetadata MetaData;

        /// <summary>
        /// For loading the saved chat file (GroupFileSO).
        /// </summary>
        private FileData()
        {
        }

        /// <summary>
        /// A file made here, not yet on the server.
        /// </summary>
        public FileData(string rawData)
        {
            Data = rawData;
        }

        /// <summary>
        /// A file known from the server's list; its content comes with a later download.
        /// </summary>
        public FileData(GetFileMetadata metaData)
        {
            MetaData = metaData;
        }

        public void SetData(string rawData)
        {
            Data = rawData;
        }
    }
}
