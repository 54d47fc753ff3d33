/*
 * Static helpers for license records: factories choosing the record class, preset option sets used
 * by the Make methods, status text, a whole-second date stamp, and the XML element writer used by
 * WriteXML.
 */
#region Using Directives
using System;
using System.Xml;

using WelmeLio.ApplicationCore.Boot.Product.Interface;
#endregion

namespace WelmeLio.ApplicationCore.Boot.Product.Version
  {
  public static class RecordHelper
    {
    #region Functions
    public static ILicenseRecord CreateRecord (int intVersion)
        {
      // Version 1 gives LicenseRecord_v02. Any other number, including 0 or negatives, falls to
      // LicenseRecord_v01.
      switch (intVersion)
        {
        default: return (new LicenseRecord_v01());
        case 1: return (new LicenseRecord_v02 ());
        }
        }

    public static ILicenseRecord CreateRecord()
      {
      return (new LicenseRecord_v02());
      }

    public static ILicenseRecord CreateRecord(string strDomain)
      {
      return (new LicenseRecord_v02(strDomain));
      }

    public static ILicenseRecord CreateRecordCopy (ILicenseRecord licenseRecord)
      {
      // Relies on Clone returning an ILicenseRecord; anything else fails the cast.
      return ((ILicenseRecord) licenseRecord.Clone());
      }

    public static void AddOption_FREE (ILicenseOptionCollection optionCollection, DateTime? dtExpires)
      {
      // Each preset adds a single option with a code, a display name and, for FREE and PRO_FULL,
      // an expiry.
      optionCollection.Add ("FREE", "Free Version", dtExpires);
      }

    public static void AddOption_LITE (ILicenseOptionCollection optionCollection)
      {
      optionCollection.Add ("LITE", "Free Functionality");
      }

    public static void AddOption_PROLimited (ILicenseOptionCollection optionCollection, DateTime? dtExpires)
      {
      optionCollection.Add ("PRO_FULL", "Trial Professional", dtExpires);
      }

    public static string MakeStatusDescription (LicenseStatus licenseStatus, string strValidAddition)
      {
      string strOut;

      switch (licenseStatus)
        {
        case LicenseStatus.SignedValid:
          strOut = "The license is valid";

          // The addition is appended with no separator, so callers supply their own leading space
          // or punctuation.
          if (!string.IsNullOrEmpty(strValidAddition))
            strOut += strValidAddition;
          break;

        case LicenseStatus.BadSignature:
          strOut = "The license has a bad signature";
          break;

        case LicenseStatus.SignedBadComputerID:
          strOut = "The license is valid - but is for another computer";
          break;

        case LicenseStatus.SignedInvalid:
          strOut = "The license is valid - but has no current options";
          break;

        case LicenseStatus.Unsigned:
        // Unsigned and any status not listed here share the same text.
        default:
          strOut = "The license unsigned";
          break;
        }

      return (strOut);
      }

    internal static long DateStamp (this DateTime dtSource)
      {
      // Integer division keeps whole seconds only. For example, 25,000,000 UTC ticks divided by
      // 10,000,000 gives 2.
      return (dtSource.ToUniversalTime().Ticks/TimeSpan.TicksPerSecond);
      }

    internal static void WriteEntry (XmlWriter xmlOutput, string strName, string strValue)
      {
      // Null and empty values both produce an element with no text, which ReadXML sees as having
      // no Text node.
      if (string.IsNullOrEmpty (strValue))
        {
        xmlOutput.WriteStartElement (strName);
        xmlOutput.WriteEndElement ();
        }
      else
        {
        xmlOutput.WriteStartElement (strName);
        xmlOutput.WriteString (strValue);
        xmlOutput.WriteEndElement ();
        }
      }
    #endregion
    }
  }
