using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Android.Content;
using Compass.SpeedLimit.Core.Interfaces;

namespace Compass.SpeedLimit.Droid.Utilities
{
    /// <summary>
    /// Hashes the credentials for the local login and encrypts them (AES, with a random key of this run of the app) for the sync
    /// </summary>
    public class PmsCryptographyServices : IPmsCryptographyServicesPcl
    {
        /// <summary>
        /// Decryption splits at the first separator only, so a password may contain this character
        /// but a username may not.
        /// </summary>
        private const char Separator = '\0';
        // The encrypted credentials are kept only in memory (the user's EncryptedUsernamePassword), so the key is too
        private static readonly byte[] _key = RandomNumberGenerator.GetBytes(32);

        public PmsCryptographyServices(Context context)
        {
        }

        public byte[] HashUsernamePassword(string username, string password)
        {
            // The separator keeps "ab"+"c" and "a"+"bc" from hashing alike.
            return SHA256.HashData(Encoding.UTF8.GetBytes(username + Separator + password));
        }

        public byte[] EncryptUsernamePassword(string username, string password)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                // Each new Aes instance has a random IV, so the same credentials encrypt
                // differently on each call.
                byte[] cipherText = aes.EncryptCbc(Encoding.UTF8.GetBytes(username + Separator + password), aes.IV);
                // The layout is the IV followed by the cipher text, and DecryptUsernamePassword
                // depends on it.
                return aes.IV.Concat(cipherText).ToArray();
            }
        }

        public string[] DecryptUsernamePassword(byte[] cipherText)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                // A 128-bit block gives 16, the length of the IV prefix.
                int ivLength = aes.BlockSize / 8;
                // The key is new on each run, so bytes encrypted by an earlier run of the app
                // cannot be read.
                byte[] plainText = aes.DecryptCbc(cipherText.AsSpan(ivLength), cipherText.AsSpan(0, ivLength));
                return Encoding.UTF8.GetString(plainText).Split(Separator, 2);
            }
        }
    }
}
