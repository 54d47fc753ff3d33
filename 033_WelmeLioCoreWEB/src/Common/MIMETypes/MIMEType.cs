/*
 * Represents a parsed media type. The main and sub type are trimmed and lower-cased at
 * construction, and a q parameter in parsed text is kept as the quality. Comparison sorts by
 * descending quality and then ordinally by main and sub type, and Equals uses that comparison, so
 * the same type with different q values is not equal. Text without a slash parses to the shared
 * Empty instance, which ToString renders as an empty string.
 */
using System;
using System.Globalization;
using WelmeLio.Core.Shared;

namespace WelmeLio.Core.WEB.Common.MIMETypes
{
   /// <summary>
   /// One media type such as "text/html; q=0.5". Ordering puts the highest q value first, then
   /// sorts by main and sub type, so equal types compare as equal whatever their case.
   /// </summary>
   public class MIMEType : IComparable<MIMEType>, IComparable
   {
      /// <summary>
      /// Its main and sub type are empty, so IsNullOrEmpty is true for it.
      /// </summary>
      public static readonly MIMEType Empty = new MIMEType(string.Empty, string.Empty, 1.0);

      private readonly string _strMainType;
      private readonly string _strSubType;
      private readonly double _dblQuality;

      public MIMEType(string strCompiled)
      {
         MIMEType parsed = Parse(strCompiled);
         _strMainType = parsed._strMainType;
         _strSubType = parsed._strSubType;
         _dblQuality = parsed._dblQuality;
      }

      public MIMEType(FileDisposition disposition, string strSubType)
         : this(disposition.ToString(), strSubType, 1.0)
      {
      }

      private MIMEType(string strMainType, string strSubType, double dblQuality)
      {
         // Lower-casing here makes the later ordinal comparisons case-insensitive in effect, so
         // "Text/HTML" equals "text/html".
         _strMainType = (strMainType ?? string.Empty).Trim().ToLowerInvariant();
         _strSubType = (strSubType ?? string.Empty).Trim().ToLowerInvariant();
         _dblQuality = dblQuality;
      }

      public string MainType => _strMainType;

      public string SubType => _strSubType;

      /// <summary>
      /// Reads "main/sub" with optional ";"-separated parameters, of which only q is kept. Text
      /// without a "/" gives the empty type.
      /// </summary>
      public static MIMEType Parse(string strCompiled)
      {
         if (string.IsNullOrEmpty(strCompiled))
            return Empty;

         // Example: "text/html; charset=utf-8; q=0.5" splits into the type "text/html" and two
         // parameters, of which only q=0.5 is used.
         string[] astrParts = strCompiled.Split(';');
         string strType = astrParts[0].Trim();
         int intSlash = strType.IndexOf('/');
         if (intSlash < 0)
            return Empty;

         double dblQuality = 1.0;
         for (int i = 1; i < astrParts.Length; i++)
         {
            string strParam = astrParts[i].Trim();
            // With several q parameters the last one wins; a value that fails to parse sets the
            // quality to 0, because TryParse writes 0 on failure.
            if (strParam.StartsWith("q=", StringComparison.OrdinalIgnoreCase))
               double.TryParse(strParam.Substring(2), NumberStyles.Float, CultureInfo.InvariantCulture, out dblQuality);
         }

         // Only the first slash splits, so "a/b/c" gives the sub type "b/c".
         return new MIMEType(strType.Substring(0, intSlash), strType.Substring(intSlash + 1), dblQuality);
      }

      public static bool IsNullOrEmpty(MIMEType mimeType)
      {
         return mimeType == null || string.IsNullOrEmpty(mimeType._strMainType);
      }

      /// <summary>
      /// Script types: any "*script" sub type, such as application/javascript.
      /// </summary>
      public bool IsScript()
      {
         // Sub types ending in "-sh", such as x-sh, also count; the sub type is already lower
         // case, so these tests need no case handling.
         return _strSubType.EndsWith("script") || _strSubType.EndsWith("-sh");
      }

      public int CompareTo(MIMEType other)
      {
         if (other == null)
            return 1;

         // The operands are reversed so that a higher quality sorts first: q=1 comes before q=0.5.
         int intCompare = other._dblQuality.CompareTo(_dblQuality);
         if (intCompare == 0)
            intCompare = string.CompareOrdinal(_strMainType, other._strMainType);
         if (intCompare == 0)
            intCompare = string.CompareOrdinal(_strSubType, other._strSubType);

         return intCompare;
      }

      int IComparable.CompareTo(object obj)
      {
         return CompareTo(obj as MIMEType);
      }

      public override bool Equals(object obj)
      {
         MIMEType other = obj as MIMEType;
         return other != null && CompareTo(other) == 0;
      }

      public override int GetHashCode()
      {
         // Combines the lower-cased type text with the quality, the same values that Equals
         // compares.
         return (_strMainType + "/" + _strSubType).GetHashCode() ^ _dblQuality.GetHashCode();
      }

      public override string ToString()
      {
         // The quality is not written, so a q parameter does not survive a ToString and Parse
         // round trip.
         if (string.IsNullOrEmpty(_strMainType))
            return string.Empty;

         return _strMainType + "/" + _strSubType;
      }
   }
}
