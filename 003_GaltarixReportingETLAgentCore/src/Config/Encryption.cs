/*
 * Reversibly encrypts and decrypts strings with Triple DES in ECB mode with PKCS7 padding,
 * carrying the ciphertext as Base64. On every call, each method rebuilds the key from a fixed
 * embedded text by hashing its UTF-8 bytes with MD5, so text encrypted by one instance decrypts
 * with any other.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Galtarix.Reporting.ETLAgent.Core.Config
{
    public class Encryption
    {
        /// <summary>
        /// The key text is held as UTF-16 bytes; both methods decode it back to a string and then
        /// re-encode it as UTF-8 before hashing.
        /// </summary>
        byte[] _bytes = Encoding.Unicode.GetBytes("ENCRYPTION_KEY_PLACEHOLDER");
        public Encryption()
        {
        }

        public string EncryptString(string Message)
        {
            byte[] Results;
            var UTF8 = new UTF8Encoding();
            var data = Encoding.Unicode.GetString(this._bytes);
            var HashProvider = new MD5CryptoServiceProvider();
            // MD5 gives 16 bytes, which Triple DES accepts as a two-part key.
            var TDESKey = HashProvider.ComputeHash(UTF8.GetBytes(data));
            var TDESAlgorithm = new TripleDESCryptoServiceProvider();
            TDESAlgorithm.Key = TDESKey;
            TDESAlgorithm.Mode = CipherMode.ECB;
            TDESAlgorithm.Padding = PaddingMode.PKCS7;
            byte[] DataToEncrypt = UTF8.GetBytes(Message);

            try
            {
                ICryptoTransform Encryptor = TDESAlgorithm.CreateEncryptor();
                Results = Encryptor.TransformFinalBlock(DataToEncrypt, 0, DataToEncrypt.Length);
            }
            finally
            {
                // Clearing in finally releases the algorithm and hash objects even when the
                // transform throws.
                TDESAlgorithm.Clear();
                HashProvider.Clear();
            }
            return Convert.ToBase64String(Results);
        }

        public string DecryptString(string Message)
        {
            byte[] Results;
            var UTF8 = new UTF8Encoding();
            var data = Encoding.Unicode.GetString(this._bytes);
            var HashProvider = new MD5CryptoServiceProvider();
            var TDESKey = HashProvider.ComputeHash(UTF8.GetBytes(data));
            var TDESAlgorithm = new TripleDESCryptoServiceProvider();
            TDESAlgorithm.Key = TDESKey;
            TDESAlgorithm.Mode = CipherMode.ECB;
            TDESAlgorithm.Padding = PaddingMode.PKCS7;

            // Runs before the try, so malformed Base64 throws FormatException here; a wrong key or
            // bad padding instead fails inside TransformFinalBlock.
            byte[] DataToDecrypt = Convert.FromBase64String(Message);
            try
            {
                ICryptoTransform Decryptor = TDESAlgorithm.CreateDecryptor();
                Results = Decryptor.TransformFinalBlock(DataToDecrypt, 0, DataToDecrypt.Length);
            }
            finally
            {
                TDESAlgorithm.Clear();
                HashProvider.Clear();
            }
            return UTF8.GetString(Results);
        }
    }
}
