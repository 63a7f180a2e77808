using System;
using System.Security.Cryptography;
using UnityEngine;

namespace DorlaVia.Saving
{
    /// <summary>
    /// Base of the data storages: keeps one saved string in PlayerPrefs under the storage's unique
    /// save ID. With a key (kluc) the string is stored encrypted; without one (null) it is stored as
    /// it is. Subclasses turn their object into that string and back.
    /// </summary>
    [Serializable]
    public abstract class ADataStorage
    {
        /// <summary>
        /// Salt of the key derivation (it must be at least eight bytes long).
        /// </summary>
        private const string CryptSalt = "DorlaVia.Saving";

        private readonly string _uniqueSaveID;
        private readonly Crypt<RijndaelManaged> _crypt;

        protected ADataStorage(string uniqueSaveID, string kluc)
        {
            _uniqueSaveID = uniqueSaveID;

            if (kluc != null)
            {
                _crypt = new Crypt<RijndaelManaged>(kluc, CryptSalt);
            }
        }

        /// <summary>
        /// Writes the object into its string form and stores it.
        /// </summary>
        public abstract bool Save();

        /// <summary>
        /// Creates the object with the values of a fresh save.
        /// </summary>
        public abstract void WriteDefaults();

        /// <summary>
        /// Fills the object from the stored string.
        /// </summary>
        protected abstract bool ParseData(string data, bool overrideExisting = true);

        /// <summary>
        /// Loads the stored string into the object; with nothing stored, or a string that cannot be
        /// read back, the defaults are written instead. Returns whether stored data was loaded.
        /// </summary>
        public bool Load(bool overrideExisting)
        {
            if (PlayerPrefs.HasKey(_uniqueSaveID))
            {
                var data = PlayerPrefs.GetString(_uniqueSaveID);

                try
                {
                    if ((_crypt == null || _crypt.Decrypt(data, out data)) && ParseData(data, overrideExisting))
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }

                Debug.LogWarningFormat("[ADataStorage] Unable to load '{0}', writing defaults.", _uniqueSaveID);
            }

            WriteDefaults();
            return false;
        }

        /// <summary>
        /// Stores the string (encrypted when the storage has a key).
        /// </summary>
        protected virtual void SaveData(string data)
        {
            if (_crypt != null)
            {
                data = _crypt.Encrypt(data);
            }

            PlayerPrefs.SetString(_uniqueSaveID, data);
            PlayerPrefs.Save();
        }
    }
}
