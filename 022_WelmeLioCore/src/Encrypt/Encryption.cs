/*
 * Signs and verifies text with RSA keys loaded from XML key strings, using SHA1 or SHA256
 * depending on which public wrapper is called. Each call creates and disposes its own RSA
 * provider. Both directions hash the UTF-8 bytes of the content, so a signature verifies only
 * against the same text and the matching hash name.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace WelmeLio.Core.Encrypt
{
    /// <summary>
    /// RSA signatures over the UTF-8 bytes of a text, carried as Base64. Keys are RSA XML key strings.
    /// </summary>
    public static class Encryption
    {
        public static string CreateSignatureSHA1(string privateKey, string content) => CreateSignature(privateKey, content, "SHA1");

        public static string CreateSignatureSHA256(string privateKey, string content) => CreateSignature(privateKey, content, "SHA256");

        public static bool VerifySignatureSHA1(string publicKey, string signature, string content) => VerifySignature(publicKey, signature, content, "SHA1");

        public static bool VerifySignatureSHA256(string publicKey, string signature, string content) => VerifySignature(publicKey, signature, content, "SHA256");

        private static string CreateSignature(string privateKey, string content, string hashName)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                // A malformed private key throws here, and so does a null content at GetBytes;
                // signing does not turn errors into a result the way verification does.
                rsa.FromXmlString(privateKey);
                return Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(content), hashName));
            }
        }

        /// <summary>
        /// A missing, malformed or wrong signature gives false.
        /// </summary>
        private static bool VerifySignature(string publicKey, string signature, string content, string hashName)
        {
            // Null content or an empty signature returns before any key is parsed.
            if (string.IsNullOrEmpty(signature) || content == null)
                return false;

            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(publicKey);
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(content), hashName, Convert.FromBase64String(signature));
                }
            }
            catch (Exception)
            {
                // Bad Base64, a malformed public key or a rejected hash name all end here as
                // false.
                return false;
            }
        }
    }
}
