/*
 * Signs and checks tokens with SHA256; the private key comes from the caller, and verification
 * always uses TokenKey_2017.
 */
#region Using Directives


using WelmeLio.ApplicationCore.Common.Licensing.Constants;
using WelmeLio.ApplicationCore.Common.Licensing.Interface;

using WelmeLio.Core.Encrypt;

#endregion // Using Directives

namespace WelmeLio.ApplicationCore.Common.Licensing.Helper
{
    public static class TokenHelper
    {
        public const int CURRENT_VERSION = 0;

        #region Interface Methods

        public static string CreateSignature(int intVersion, string privateKey, string validationContent)
        {
            // intVersion is accepted so the signature matches LicenseHelper, but it does not
            // change the algorithm.
            return Encryption.CreateSignatureSHA256(privateKey, validationContent);
        }

        public static bool VerifySignature(int intVersion, string signature, string validationContent)
        {
            return Encryption.VerifySignatureSHA256(PublicKeys.TokenKey_2017, signature, validationContent);
        }

        #endregion // Interface Methods
    }
}
