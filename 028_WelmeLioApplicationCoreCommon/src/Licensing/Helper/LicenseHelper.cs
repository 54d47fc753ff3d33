/*
 * Version-aware helpers for license records. They pick the record class for a stored format
 * version, choose the hash and key for signing and checking a record, add the standard option sets
 * and turn a LicenseStatus into text. They also supply the date stamp and XML element writer that
 * the record classes share. Versions 0 and 1 use SHA1 with LicenseKey_2013; every other version
 * uses SHA256 with LicenseKey_2017.
 */
#region Using Directives

using System;
using System.Xml;

using WelmeLio.ApplicationCore.Common.Licensing.Interface;
using WelmeLio.ApplicationCore.Common.Licensing.Record;
using WelmeLio.ApplicationCore.Common.Licensing.Constants;

using WelmeLio.Core.Encrypt;

#endregion // Using Directives

namespace WelmeLio.ApplicationCore.Common.Licensing.Helper
{
    public static class LicenseHelper
    {
        #region Constants

        /// <summary>
        /// The format version that new records get from the parameterless and domain overloads of
        /// CreateRecord.
        /// </summary>
        public const int CURRENT_VERSION = 2;

        #endregion // Constants

        #region Static Methods

        public static ILicenseRecord CreateRecord(int intVersion)
        {
            // Version 0 selects the old record class; every other value, including unknown or
            // negative ones, selects LicenseRecord_v02 and hands it the number as given.
            switch (intVersion)
            {
                case 0:
                {
                    return new LicenseRecord_v01(); // Original
                }
                case 1:
                case 2:
                default:
                {
                    return new LicenseRecord_v02(intVersion);
                }
            }
        }

        public static ILicenseRecord CreateRecord()
        {
            return new LicenseRecord_v02(CURRENT_VERSION); // Always create latest
        }

        public static ILicenseRecord CreateRecord(string strDomain)
        {
            return new LicenseRecord_v02(strDomain, CURRENT_VERSION);
        }

        public static string CreateSignature(int intVersion, string privateKey, string validationContent)
        {
            // This split must stay in step with VerifySignature: a record signed here with version
            // 1 uses SHA1, and one signed with version 2 or any other value uses SHA256.
            switch (intVersion)
            {
                case 0:
                case 1:
                {
                    return Encryption.CreateSignatureSHA1(privateKey, validationContent);
                }
                case 2:
                default:
                {
                    return Encryption.CreateSignatureSHA256(privateKey, validationContent);
                }
            }
        }

        public static bool VerifySignature(int intVersion, string signature, string validationContent)
        {
            // Only the public key is needed here; the private key for CreateSignature comes from
            // the caller.
            switch (intVersion)
            {
                case 0:
                case 1:
                {
                    return Encryption.VerifySignatureSHA1(PublicKeys.LicenseKey_2013, signature, validationContent);
                }
                case 2:
                default:
                {
                    return Encryption.VerifySignatureSHA256(PublicKeys.LicenseKey_2017, signature, validationContent);
                }
            }
        }

        #region Common Options

        public static void AddOption_FREE(ILicenseOptionCollection optionCollection, DateTime? dtExpires)
        {
            optionCollection.Add("FREE", "Free Version", dtExpires);
        }

        public static void AddOption_LITE(ILicenseOptionCollection optionCollection)
        {
            optionCollection.Add("LITE", "Free Functionality");
        }

        public static void AddOption_PROLimited(ILicenseOptionCollection optionCollection, DateTime? dtExpires)
        {
            // The trial option uses the same PRO_FULL code as a full professional license and
            // differs only in its description and expiry.
            optionCollection.Add("PRO_FULL", "Trial Professional", dtExpires);
        }

        #endregion // Common Options

        #region Messaging

        public static string MakeStatusDescription(LicenseStatus licenseStatus, string strValidAddition)
        {
            string strResult;

            switch (licenseStatus)
            {
                case LicenseStatus.SignedValid:
                {
                    strResult = "The license is valid";

                    // The addition is appended with no separator, so the caller must supply any
                    // leading space or punctuation.
                    if (!string.IsNullOrEmpty(strValidAddition))
                        strResult += strValidAddition;
                }
                    break;

                case LicenseStatus.BadSignature:
                {
                    strResult = "The license has a bad signature";
                }
                    break;

                case LicenseStatus.SignedBadComputerID:
                {
                    strResult = "The license is valid - but is for another computer";
                }
                    break;

                case LicenseStatus.SignedInvalid:
                {
                    strResult = "The license is valid - but has no current options";
                }
                    break;

                // Unsigned and any unlisted status share one message.
                default:
                case LicenseStatus.Unsigned:
                {
                    strResult = "The license unsigned";
                }
                    break;
            }

            return strResult;
        }

        #endregion // Messaging

        #endregion // Static Methods

        #region Internal Helpers

        /// <summary>
        /// Whole seconds since DateTime.MinValue in UTC, with fractions cut off, so 10,500,000
        /// ticks gives 1. ToUniversalTime treats a DateTime of Unspecified kind as local time.
        /// </summary>
        internal static long DateStamp(DateTime dtSource)
        {
            return dtSource.ToUniversalTime().Ticks / TimeSpan.TicksPerSecond;
        }

        internal static long DateStamp(DateTimeOffset dtSource)
        {
            // Uses the offset's own clock ticks rather than UtcTicks, so the same instant given
            // with different offsets yields different stamps.
            return dtSource.Ticks / TimeSpan.TicksPerSecond;
        }

        internal static void WriteEntry(XmlWriter xmlOutput, string strName, string strValue)
        {
            // Null and empty both give an empty element, so a reader sees no text node for it.
            if (string.IsNullOrEmpty(strValue))
            {
                xmlOutput.WriteStartElement(strName);
                xmlOutput.WriteEndElement();
            }
            else
            {
                xmlOutput.WriteStartElement(strName);
                xmlOutput.WriteString(strValue);
                xmlOutput.WriteEndElement();
            }
        }

        #endregion // Internal Helpers
    }
}
