/*
 * Creates license records of two versions, adds preset options to an option collection, turns a
 * LicenseStatus into display text, and supplies date-stamp and XML element helpers. All members
 * are static and share no state.
 */
using System;
using System.Security.Cryptography;
using System.Xml;

using WelmeLio.ApplicationCore.Common.Product.Version;
using WelmeLio.ApplicationCore.Common.Product.Interface;

namespace WelmeLio.ApplicationCore.Common.Product.Version
{
    public static class RecordHelper
    {
        #region Creation Methods
        /// <summary>
        /// Version 0 maps to LicenseRecord_v01 and 1 to LicenseRecord_v02. Any other number falls
        /// back to LicenseRecord_v01, whereas the parameterless overload builds LicenseRecord_v02.
        /// </summary>
        public static ILicenseRecord CreateRecord(int intVersion)
        {
            switch (intVersion)
            {
                case 0:
                    {
                        return (new LicenseRecord_v01() as ILicenseRecord);
                    }
                case 1:
                    {
                        return (new LicenseRecord_v02() as ILicenseRecord);
                    }
            }

            return (new LicenseRecord_v01() as ILicenseRecord);
        }

        public static ILicenseRecord CreateRecord()
        {
            return (new LicenseRecord_v02() as ILicenseRecord);
        }

        public static ILicenseRecord CreateRecord(string strDomain)
        {
            return (new LicenseRecord_v02(strDomain) as ILicenseRecord);
        }

        public static ILicenseRecord CreateRecordCopy(ILicenseRecord licenseRecord)
        {
            // Clone's result is cast with as, so a clone that does not implement ILicenseRecord
            // comes back as null instead of throwing.
            return (licenseRecord.Clone() as ILicenseRecord);
        }
        #endregion

        #region Manipulation Methods
        public static void AddOption_FREE(ILicenseOptionCollection optionCollection, DateTime? dtExpires)
        {
            optionCollection.Add(@"FREE","Free Version",dtExpires);
        }

        public static void AddOption_LITE(ILicenseOptionCollection optionCollection)
        {
            // Unlike the FREE and PRO_FULL presets, LITE is added without an expiry argument.
            optionCollection.Add(@"LITE", @"Free Functionality");
        }

        public static void AddOption_PROLimited(ILicenseOptionCollection optionCollection, DateTime? dtExpires)
        {
            optionCollection.Add(@"PRO_FULL", @"Trial Professional", dtExpires);
        }
        #endregion

        #region Utility Methods
        public static string MakeStatusDescription(LicenseStatus licenseStatus, string strValidAddition)
        {
            string strResult;

            // Any status not matched by a case below falls to the default text about an unsigned
            // license.
            switch (licenseStatus)
            {
                default:
                    strResult = @"The license unsigned";
                    break;

                case LicenseStatus.SignedValid:
                    strResult = @"The license is valid";
                    if (!string.IsNullOrEmpty(strValidAddition))
                    {
                        // The addition is appended with no separator, so the caller must supply
                        // any leading space or punctuation. It is ignored for every other status.
                        strResult += strValidAddition;
                    }
                    break;

                case LicenseStatus.BadSignature:
                    strResult = @"The license has a bad signature";
                    break;

                case LicenseStatus.SignedBadComputerID:
                    strResult = @"The license is valid - but is for another computer";
                    break;

                case LicenseStatus.SignedInvalid:
                    strResult = @"The license is valid - but has no current options";
                    break;
            }

            return (strResult);
        }

        internal static long DateStamp(DateTime dtSource)
        {
            // Ticks count 100-nanosecond units, so dividing by 10,000,000 gives whole seconds and
            // drops the fraction. Converting to UTC first keeps the stamp independent of the local
            // time zone. Example: 19,000,000 ticks (1.9 seconds) gives 1.
            return (dtSource.ToUniversalTime().Ticks / 10000000);
        }

        internal static void WriteEntry(XmlWriter xmlOutput, string strName, string strValue)
        {
            // Null and empty values both produce an empty element, so a reader cannot tell them
            // apart. Other values are written as escaped text content.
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
        #endregion
    }
}
