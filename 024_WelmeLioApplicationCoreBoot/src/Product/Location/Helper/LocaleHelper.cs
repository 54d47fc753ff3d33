/*
 * Static helpers for locale records. They create records at a chosen version, make and check
 * SHA-256 signatures over a record's validation string, and turn a status into a message. They
 * also reduce dates to whole-second stamps and write single-value XML elements.
 */
using System;
using System.Xml;
using WelmeLio.Core.Encrypt;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;
using WelmeLio.ApplicationCore.Boot.Product.Location.Record;

namespace WelmeLio.ApplicationCore.Boot.Product.Location.Helper
{
    public static class LocaleHelper
    {
        public const int CURRENT_VERSION = 1;

        public static LocaleRecord CreateRecord(int intVersion)
        {
            return new LocaleRecord(intVersion);
        }

        public static LocaleRecord CreateRecord()
        {
            return new LocaleRecord(CURRENT_VERSION);
        }

        public static string CreateSignature(int intVersion, string privateKey, string validationContent)
        {
            return Encryption.CreateSignatureSHA256(privateKey, validationContent);
        }

        public static bool VerifySignature(int intVersion, string signature, string validationContent)
        {
            // Verification always uses the fixed key from PublicKeys and ignores any caller key,
            // so only signatures made with the matching private key pass.
            return Encryption.VerifySignatureSHA256(PublicKeys.LicenseKey_2017, signature, validationContent);
        }

        public static string MakeStatusDescription(Constants.LocaleStatus localeStatus, string strValidAddition)
        {
            string strOutput;

            switch (localeStatus)
            {
                // A non-empty addition is appended right after the base text, with no separator
                // added.
                case Constants.LocaleStatus.SignedValid:
                    strOutput = "The locale is valid";
                    if (!string.IsNullOrEmpty(strValidAddition))
                    {
                        strOutput += strValidAddition;
                    }
                    break;
                case Constants.LocaleStatus.BadSignature:
                    strOutput = "The locale has a bad signature";
                    break;
                case Constants.LocaleStatus.SignedInvalid:
                    strOutput = "The locale is valid - but has no current places";
                    break;
                // Covers Unsigned and any status not listed above.
                default:
                    strOutput = "The locale unsigned";
                    break;
            }

            return strOutput;
        }

        /// <summary>
        /// Converts to UTC, then divides the ticks (100 ns units) by ten million to get whole
        /// seconds since year 1. Sub-second parts are dropped, so 12:00:00.1 and 12:00:00.9 give
        /// the same stamp.
        /// </summary>
        internal static long DateStamp(DateTime dtSource)
        {
            return dtSource.ToUniversalTime().Ticks / 10000000L;
        }

        /// <summary>
        /// Divides the offset's own clock ticks without converting to UTC, so two offsets for the
        /// same instant can give different stamps.
        /// </summary>
        internal static long DateStamp(DateTimeOffset dtSource)
        {
            return dtSource.Ticks / 10000000L;
        }

        /// <summary>
        /// A null or empty value becomes an empty element, which readers see with no text node, so
        /// the matching field keeps its earlier value.
        /// </summary>
        internal static void WriteEntry(XmlWriter xmlOutput, string strName, string strValue)
        {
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
    }
}
