/*
 * Exception types for token and license failures; LicenseException can also carry the license that
 * caused it.
 */
#region Using Directives

using System;

using WelmeLio.ApplicationCore.Common.Licensing;

#endregion // Using Directives

namespace WelmeLio.ApplicationCore.Common.Exceptions
{
    public class TokenException : ApplicationException
    {
        public TokenException(string strMessage)
            : base(strMessage)
        {
        }
    }

    public class LicenseException : ApplicationException
    {
        public LicenseException(string strMessage)
            : base(strMessage)
        {
        }

        /// <summary>
        /// The License property returns this license; it stays null when the message-only
        /// constructor is used.
        /// </summary>
        public LicenseException(string strMessage, License licError)
            : base(strMessage)
        {
            _licError = licError;
        }

        public License License
        { get { return _licError; } }

        License _licError;
    }
}
