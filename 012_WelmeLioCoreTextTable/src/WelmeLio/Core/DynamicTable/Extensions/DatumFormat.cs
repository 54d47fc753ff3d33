/*
 * Turns a column value into text through ValueAsString, which picks a formatter by the value's
 * exact runtime type from a table built on first use. All formatters share one signature taking
 * the column and the value; only the DateTime one reads the column, to drop the date or time part
 * for Time and Date columns. Floating-point, decimal and date parts use the invariant culture,
 * while integers use their own ToString. Byte arrays become Base64, the form TryParseValue reads
 * back for binary columns, and types without an entry fall back to ToString.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using WelmeLio.Core.TextTable.Storage.DataStore.Constants;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface;

namespace WelmeLio.Core.DynamicTable.Extensions
{
   public static class DatumFormat
   {
      // =======================================================
      private static Dictionary<Type, Func<IDatum, object, string>> _dictFormatters;
      /// <summary>
      /// Built on first access and reused afterwards; the entries cover the built-in numeric types
      /// plus char, TimeSpan, DateTime, DateTimeOffset, Boolean, Guid and byte arrays.
      /// </summary>
      private static Dictionary<Type, Func<IDatum, object, string>> Formatters
      {
         get
         {
            if (_dictFormatters == null)
            {
               _dictFormatters = new Dictionary<Type, Func<IDatum, object, string>>();

               _dictFormatters[typeof(char)] = new Func<IDatum, object, string>(FormatChar);
               _dictFormatters[typeof(sbyte)] = new Func<IDatum, object, string>(FormatInteger);
               _dictFormatters[typeof(Int16)] = new Func<IDatum, object, string>(FormatInteger);
               _dictFormatters[typeof(Int32)] = new Func<IDatum, object, string>(FormatInteger);
               _dictFormatters[typeof(Int64)] = new Func<IDatum, object, string>(FormatInteger);
               _dictFormatters[typeof(byte)] = new Func<IDatum, object, string>(FormatInteger);
               _dictFormatters[typeof(UInt16)] = new Func<IDatum, object, string>(FormatInteger);
               _dictFormatters[typeof(UInt32)] = new Func<IDatum, object, string>(FormatInteger);
               _dictFormatters[typeof(UInt64)] = new Func<IDatum, object, string>(FormatInteger);
               _dictFormatters[typeof(Single)] = new Func<IDatum, object, string>(FormatSingle);
               _dictFormatters[typeof(Double)] = new Func<IDatum, object, string>(FormatDouble);
               _dictFormatters[typeof(decimal)] = new Func<IDatum, object, string>(FormatDecimal);
               _dictFormatters[typeof(TimeSpan)] = new Func<IDatum, object, string>(FormatTimeSpan);
               _dictFormatters[typeof(DateTime)] = new Func<IDatum, object, string>(FormatDateTime);
               _dictFormatters[typeof(DateTimeOffset)] = new Func<IDatum, object, string>(FormatDateTimeOffset);
               _dictFormatters[typeof(Boolean)] = new Func<IDatum, object, string>(FormatBoolean);
               _dictFormatters[typeof(Guid)] = new Func<IDatum, object, string>(FormatGUID);
               _dictFormatters[typeof(byte[])] = new Func<IDatum, object, string>(FormatBytes);
            }

            return _dictFormatters;
         }
      }

      // =======================================================
      public static string ValueAsString(this IDatum colSource, object sourceValue)
      {
         // DBNull is handled like null, so database nulls print as empty text.
         if (sourceValue == null || sourceValue is DBNull)
            return string.Empty;

         if (sourceValue is string strvalue)
            return strvalue;

         // GetType gives the exact runtime type, so an enum value finds no entry and prints its
         // member name through ToString.
         Type valueType = sourceValue.GetType();

         if (Formatters.TryGetValue(valueType, out Func<IDatum, object, string> formatter))
            return formatter(colSource, sourceValue);

         return sourceValue.ToString();
      }

      // =======================================================
      private static string FormatChar(IDatum colSource, object objSource)
      {
         return ((char)objSource).ToString();
      }

      private static string FormatInteger(IDatum colSource, object objSource)
      {
         // Uses the value's own ToString, which follows the current culture, unlike the
         // fixed-culture formats below.
         return (objSource.ToString());
      }

      private static string FormatSingle(IDatum colSource, object objSource)
      {
         // "R" keeps enough digits to parse back to the same value, e.g. 0.1f gives "0.1", and the
         // invariant culture always writes '.' as the decimal separator.
         return ((float)objSource).ToString("R", CultureInfo.InvariantCulture);
      }

      private static string FormatDouble(IDatum colSource, object objSource)
      {
         return ((double)objSource).ToString("R", CultureInfo.InvariantCulture);
      }

      private static string FormatDecimal(IDatum colSource, object objSource)
      {
         // Keeps the decimal's stored scale, so 1234.50m gives "1234.50".
         return (((decimal)objSource).ToString(CultureInfo.InvariantCulture));
      }

      private static string FormatTimeSpan(IDatum colSource, object objSource)
      {
         StringBuilder sbValue = new StringBuilder();

         TimeSpan time = (TimeSpan)objSource;

         // Only the hours component is written, so whole days are left out: 1 day 2 h 3 min 4 s
         // gives "02:03:04".
         sbValue.Append(time.Hours.ToString("00", NumberFormatInfo.InvariantInfo));
         sbValue.Append(':');
         sbValue.Append(time.Minutes.ToString("00", NumberFormatInfo.InvariantInfo));
         sbValue.Append(':');
         sbValue.Append(time.Seconds.ToString("00", NumberFormatInfo.InvariantInfo));

         // Milliseconds appear only when non-zero, so 1.5 s gives "00:00:01.500" and 1 s gives
         // "00:00:01".
         if (time.Milliseconds > 0)
         {
            sbValue.Append('.');
            sbValue.Append(time.Milliseconds.ToString("000", NumberFormatInfo.InvariantInfo));
         }

         return sbValue.ToString();
      }

      private static string FormatDateTime(IDatum colSource, object objSource)
      {
         StringBuilder sbValue = new StringBuilder();
         DateTime dateValue = (DateTime)objSource;

         // Every column type except Time writes "yyyy-MM-dd"; a Time column leaves out the
         // date part.
         bool writeDate = colSource.DataType != StorageType.Time;
         // A Date column writes only the yyyy-MM-dd part and drops the time of day.
         bool writeTime = colSource.DataType != StorageType.Date;
         if (writeDate)
         {
            sbValue.Append(dateValue.Year.ToString("0000", NumberFormatInfo.InvariantInfo));
            sbValue.Append('-');
            sbValue.Append(dateValue.Month.ToString("00", NumberFormatInfo.InvariantInfo));
            sbValue.Append('-');
            sbValue.Append(dateValue.Day.ToString("00", NumberFormatInfo.InvariantInfo));
         }

         // Columns other than Date and Time get both parts joined by a space, as in
         // "2020-01-31 14:05:09".
         if (writeDate && writeTime)
            sbValue.Append(' ');

         if (writeTime)
         {
            sbValue.Append(dateValue.Hour.ToString("00", NumberFormatInfo.InvariantInfo));
            sbValue.Append(':');
            sbValue.Append(dateValue.Minute.ToString("00", NumberFormatInfo.InvariantInfo));
            sbValue.Append(':');
            sbValue.Append(dateValue.Second.ToString("00", NumberFormatInfo.InvariantInfo));

            // Same millisecond rule as FormatTimeSpan: a time of 14:05:09.250 adds ".250", while
            // one with zero milliseconds ends at the seconds.
            if (dateValue.Millisecond > 0)
            {
               sbValue.Append('.');
               sbValue.Append(dateValue.Millisecond.ToString("000", NumberFormatInfo.InvariantInfo));
            }
         }

         return sbValue.ToString();
      }

      private static string FormatDateTimeOffset(IDatum colSource, object objSource)
      {
         StringBuilder sbValue = new StringBuilder();
         // The parts written are the clock time in the value's own offset, not converted to UTC.
         DateTimeOffset dateValue = (DateTimeOffset)objSource;

         sbValue.Append(dateValue.Year.ToString("0000", NumberFormatInfo.InvariantInfo));
         sbValue.Append('-');
         sbValue.Append(dateValue.Month.ToString("00", NumberFormatInfo.InvariantInfo));
         sbValue.Append('-');
         sbValue.Append(dateValue.Day.ToString("00", NumberFormatInfo.InvariantInfo));

         sbValue.Append(' ');

         sbValue.Append(dateValue.Hour.ToString("00", NumberFormatInfo.InvariantInfo));
         sbValue.Append(':');
         sbValue.Append(dateValue.Minute.ToString("00", NumberFormatInfo.InvariantInfo));
         sbValue.Append(':');
         sbValue.Append(dateValue.Second.ToString("00", NumberFormatInfo.InvariantInfo));

         if (dateValue.Millisecond > 0)
         {
            sbValue.Append('.');
            sbValue.Append(dateValue.Millisecond.ToString("000", NumberFormatInfo.InvariantInfo));
         }

         // The offset is always written, including a zero or half-hour offset.
         {
            sbValue.Append(' ');
            // The sign comes from the whole offset and both parts are written without a sign, so
            // an offset of minus 5 h 30 min gives " -05:30".
            sbValue.Append(dateValue.Offset < TimeSpan.Zero ? '-' : '+');

            sbValue.Append(Math.Abs(dateValue.Offset.Hours).ToString("00", NumberFormatInfo.InvariantInfo));
            sbValue.Append(':');
            sbValue.Append(Math.Abs(dateValue.Offset.Minutes).ToString("00", NumberFormatInfo.InvariantInfo));
         }

         return sbValue.ToString();
      }

      private static string FormatBoolean(IDatum colSource, object objSource)
      {
         // Gives "True" or "False", which Boolean.TryParse accepts back.
         return ((bool)objSource).ToString();
      }

      private static string FormatGUID(IDatum colSource, object objSource)
      {
         // Default Guid text of 32 hex digits in hyphenated groups, a form Guid.TryParse reads.
         return ((Guid)objSource).ToString();
      }

      private static string FormatBytes(IDatum colSource, object objSource)
      {
         // Base64 without line breaks, which Convert.FromBase64String reads back for Binary and
         // TimeStamp columns.
         if (objSource is byte[] byValue)
            return Convert.ToBase64String(byValue, 0, byValue.Length, Base64FormattingOptions.None);

         return string.Empty;
      }
   }
}
