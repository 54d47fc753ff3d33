/*
 * Static helpers for locale records. They create records at a chosen or the current format
 * version, sign content with a caller-supplied private key and verify it against the fixed public
 * key in PublicKeys. They also turn a LocaleStatus into text, make time stamps at one-second
 * resolution and write XML elements.
 */
using WelmeLio.ApplicationCore.Common.Location.Constants;
using WelmeLio.ApplicationCore.Common.Location.Record;
using WelmeLio.Core.Encrypt;
using WelmeLio.Core.IO;
using WelmeLio.Internal.Descriptor;
using System;
using System.Xml;

namespace WelmeLio.ApplicationCore.Common.Location.Helper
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
            return Encryption.VerifySignatureSHA256(PublicKeys.LicenseKey_2017, signature, validationContent);
        }

        public static string MakeStatusDescription(LocaleStatus localeStatus, string strValidAddition)
        {
            switch(localeStatus)
            {
                case LocaleStatus.SignedValid:
                    string strDescription =
                        "The locale is valid";
                    if(string.IsNullOrEmpty(strValidAddition) == false)
                    {
                        // Appended with no separator, so the addition must bring its own leading
                        // space or punctuation.
                        strDescription += strValidAddition;
                    }
                    return strDescription;

                case LocaleStatus.BadSignature:
                    return "The locale has a bad signature";

                case LocaleStatus.SignedInvalid:
                    return "The locale is valid - but has no current places";

                // Unsigned and any status not named here share this text.
                case LocaleStatus.Unsigned:
                default:
                    return "The locale unsigned";
            }
        }

        internal static long DateStamp(DateTime dtSource)
        {
            // Gives whole seconds in UTC since DateTime's zero tick. A tick is 100 ns, so there
            // are 10,000,000 per second, and integer division drops the fraction: 15,000,000 ticks
            // give 1.
            return dtSource.ToUniversalTime().Ticks / 10000000;
        }

        internal static long DateStamp(DateTimeOffset dtSource)
        {
            // Ticks here counts the clock time at the value's own offset, so the result matches
            // the DateTime overload only when the offset is zero.
            return dtSource.Ticks / 10000000;
        }

        internal static void WriteEntry(XmlWriter xmlOutput, string strName, string strValue)
        {
            // Null and empty both write an element with no content, so the element is present
            // either way.
            if(string.IsNullOrEmpty(strValue))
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
