using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security;
using System.Text;

namespace WelmeLio.Core.Encrypt
{
    public static class PasswordHelper
    {
        /// <summary>
        /// Used as the IV length. 16 bytes is the AES block size and matches the IV that
        /// EncryptString writes. The key itself is 32 bytes.
        /// </summary>
        private const int AesKeySize = 16; // 128 bits

        /// <summary>
        /// Encrypts a string using AES encryption and returns a Base64-encoded result.
        /// </summary>
        public static string EncryptString(string plainText)
        {
            using var ms = new MemoryStream();
            using (var aes = Aes.Create())
            {
                // The key is always SHA-256 of the same fixed string, so every call and every
                // process uses the same key.
                aes.Key = GetKey256(entropy);
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                // The IV is stored unencrypted ahead of the ciphertext. DecryptString reads it
                // back from the first 16 bytes.
                ms.Write(aes.IV, 0, aes.IV.Length);

                using var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write);
                using var writer = new StreamWriter(cs);
                writer.Write(plainText);
            }

            // This must stay after the block, because disposing the writer and the CryptoStream
            // writes the final padded block.
            return Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>
        /// Decrypts a Base64-encoded string using AES and returns the original plaintext.
        /// </summary>
        public static string DecryptString(string encryptedData)
        {
            string result;
            // Input that is not valid Base64 throws FormatException here.
            using (var ms = new MemoryStream(Convert.FromBase64String(encryptedData)))
            using (var aes = Aes.Create())
            {
                var iv = new byte[AesKeySize];
                ms.Read(iv, 0, AesKeySize);

                aes.Key = GetKey256(entropy);
                aes.IV = iv;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                // The stream is now past the IV, so only ciphertext reaches the decryptor.
                using var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Read);
                using var reader = new StreamReader(cs);
                result = reader.ReadToEnd();
            }

            return result;
        }

        /// <summary>
        /// Converts a string to a read-only SecureString.
        /// </summary>
        public static SecureString ToSecureString(string input)
        {
            var secure = new SecureString();
            // Null input throws NullReferenceException. After MakeReadOnly, further AppendChar
            // calls throw.
            foreach (var c in input!)
                secure.AppendChar(c);
            secure.MakeReadOnly();
            return secure;
        }

        /// <summary>
        /// Converts a SecureString back to a plain string (use with caution).
        /// </summary>
        public static string ToInsecureString(SecureString input)
        {
            var output = string.Empty;
            IntPtr ptr = Marshal.SecureStringToBSTR(input);
            try
            {
                output = Marshal.PtrToStringBSTR(ptr);
            }
            finally
            {
                // Zeroes and frees the unmanaged copy even if conversion throws. The returned
                // managed string is not zeroed.
                Marshal.ZeroFreeBSTR(ptr);
            }
            return output;
        }

        #region Key Derivation

        private static readonly string entropy = @"<ENCRYPTION-ENTROPY-PLACEHOLDER>";

        /// <summary>
        /// Derives a 256-bit AES key from the specified <paramref name="secret"/> and <paramref name="salt"/>.
        /// </summary>
        public static byte[] DeriveKey256(string secret, byte[] salt)
        {
            // The same secret, salt and iteration count always give the same key. Changing 100_000
            // or the hash algorithm makes previously derived keys impossible to reproduce.
            using var pbkdf2 = new Rfc2898DeriveBytes(secret, salt, 100_000, HashAlgorithmName.SHA256);
            return pbkdf2.GetBytes(32); // 32 bytes = 256 bits
        }

        /// <summary>
        /// Produces a deterministic 256-bit AES key from the specified <paramref name="secret"/> using SHA-256.
        /// </summary>
        public static byte[] GetKey256(string secret)
        {
            // There is no salt and no iteration count, so equal secrets always yield the same
            // 32-byte key.
            using var sha = SHA256.Create();
            return sha.ComputeHash(Encoding.UTF8.GetBytes(secret));
        }

        #endregion
    }
}
