/*
 * Wraps a symmetric cipher of type T in CBC mode to turn strings into Base64 ciphertext and back.
 * The key and IV are derived once in the constructor from a password and salt with PBKDF2
 * (Rfc2898DeriveBytes), so every Encrypt and Decrypt on one instance uses the same pair. Encrypt
 * turns UTF-8 bytes into Base64 through a CryptoStream, and Decrypt reverses that, reporting
 * failure through its bool result instead of throwing.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace DorlaVia.Saving
{	
	/// <summary>
    /// Utility class for easy encryption/decryption of data using the specified algorithm.
    /// </summary>
    /// <typeparam name="T">Symmetric algorithm of choice</typeparam>
    public class Crypt<T> where T : SymmetricAlgorithm, new()
    {
        /// <summary>
        /// Symmetric algorithm of choice.
        /// </summary>
        private readonly T _cipher;
        private readonly byte[] _keyBytes;
        private readonly byte[] _vectorBytes;

        /// <summary>
        /// ASCII encoding replaces characters outside ASCII with '?', so those characters do not
        /// give distinct salt bytes.
        /// </summary>
        public Crypt(string password, string salt, int keySize = 128, int iterations = 2)
            : this(password, Encoding.ASCII.GetBytes(salt), keySize, iterations)
        {
        }

        public Crypt(string password, byte[] salt, int keySize = 128, int iterations = 2)
        {
            var keyGenerator = new Rfc2898DeriveBytes(password, salt, iterations);
            // The key and IV are consecutive chunks of one PBKDF2 output: with keySize 128, bytes
            // 0–15 become the key and bytes 16–31 the IV. The IV therefore has the key's length,
            // so keySize must also be an IV length that T accepts.
            _keyBytes = keyGenerator.GetBytes(keySize / 8);
            _vectorBytes = keyGenerator.GetBytes(keySize / 8);

            _cipher = new T();
            _cipher.Mode = CipherMode.CBC;
        }

        /// <summary>
        /// Generates a unicode string representing the encrypted version of the provided data.
        /// </summary>
        /// <param name="value">String to encrypt.</param>
        /// <returns>Encrypted data as a Base64 string.</returns>
        public string Encrypt(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            byte[] encryptedBytes;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(memoryStream, _cipher.CreateEncryptor(_keyBytes, _vectorBytes), CryptoStreamMode.Write))
                {
                    cs.Write(bytes, 0, bytes.Length);
                    // FlushFinalBlock writes the padded last block, so the array is read only
                    // after it has been written.
                    cs.FlushFinalBlock();
                    encryptedBytes = memoryStream.ToArray();
                }
            }
            _cipher.Clear();

            return Convert.ToBase64String(encryptedBytes);
        }

        /// <summary>
        /// Generates a unicode string representing the decrypted version of the provided data.
        /// </summary>
        /// <param name="encrypted">Encrypted string</param>
        /// <param name="decrypted">Result</param>
        /// <returns>Success?</returns>
        public bool Decrypt(string encrypted, out string decrypted)
        {
            byte[] encryptedBytes;
            try
            {
                encryptedBytes = Convert.FromBase64String(encrypted);
            }
            catch (Exception)
            {
                decrypted = null;
                return false;
            }

            var numDecryptedBytes = 0;
            byte[] bytes;
            try
            {
                using (var memoryStream = new MemoryStream(encryptedBytes))
                {
                    using (var cs = new CryptoStream(memoryStream, _cipher.CreateDecryptor(_keyBytes, _vectorBytes), CryptoStreamMode.Read))
                    {
                        // Padded plaintext is never longer than the ciphertext, so this buffer is
                        // large enough. For example, 16 ciphertext bytes for a 5-byte string
                        // decrypt to 5 bytes, and only those 5 are decoded below.
                        bytes = new byte[encryptedBytes.Length];
                        int read;
                        while ((read = cs.Read(bytes, numDecryptedBytes, bytes.Length - numDecryptedBytes)) > 0)
                        {
                            numDecryptedBytes += read;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A wrong key or corrupted data usually fails here as a padding error. Unlike the
                // Base64 failure above, this path returns an empty string, not null.
                UnityEngine.Debug.LogWarningFormat("Decryption Exception: {0}",e.Message);
                decrypted = string.Empty;
                return false;
            }
            _cipher.Clear();

            decrypted = Encoding.UTF8.GetString(bytes, 0, numDecryptedBytes);

            return true;
        }
    }
}
