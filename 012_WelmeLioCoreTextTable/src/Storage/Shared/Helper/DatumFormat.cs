/*
 * Turns cell values into text for storage. ValueAsString handles null, DBNull and strings
 * directly. It then looks up a formatter by the value's exact runtime type in a table built on
 * first use, and falls back to ToString for types not in the table. Numbers, times and dates are
 * written with the invariant culture and fixed layouts. Byte arrays are written as Base64, the
 * form DatumConversions reads back for Binary and TimeStamp.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using WelmeLio.Core.TextTable.Storage.Shared.Constants;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace WelmeLio.Core.TextTable.Storage.Shared.Helper
{
    public static class DatumFormat
    {
        #region Static Properties
        /// <summary>
        /// Cache of formatters keyed by exact runtime type. It stays null until Formatters is first
        /// read.
        /// </summary>
        private static Dictionary<Type, Func<IDatum, object, string>> _dictFormatters = null;

        /// <summary>
        /// Builds the table on first read and returns the same instance afterwards. Lookup uses the
        /// boxed value's own type, and a boxed nullable boxes to its underlying type, so an int?
        /// value finds the int entry.
        /// </summary>
        private static Dictionary<Type, Func<IDatum, object, string>> Formatters
        {
            get
            {
                if (_dictFormatters == null)
                {
                    _dictFormatters = new Dictionary<Type, Func<IDatum, object, string>>();
                    _dictFormatters[typeof(char)] = FormatChar;
                    _dictFormatters[typeof(sbyte)] = FormatInteger;
                    _dictFormatters[typeof(short)] = FormatInteger;
                    _dictFormatters[typeof(int)] = FormatInteger;
                    _dictFormatters[typeof(long)] = FormatInteger;
                    _dictFormatters[typeof(byte)] = FormatInteger;
                    _dictFormatters[typeof(ushort)] = FormatInteger;
                    _dictFormatters[typeof(uint)] = FormatInteger;
                    _dictFormatters[typeof(ulong)] = FormatInteger;
                    _dictFormatters[typeof(Single)] = FormatSingle;
                    _dictFormatters[typeof(double)] = FormatDouble;
                    _dictFormatters[typeof(decimal)] = FormatDecimal;
                    _dictFormatters[typeof(TimeSpan)] = FormatTimeSpan;
                    _dictFormatters[typeof(DateTime)] = FormatDateTime;
                    _dictFormatters[typeof(DateTimeOffset)] = FormatDateTimeOffset;
                    _dictFormatters[typeof(bool)] = FormatBoolean;
                    _dictFormatters[typeof(Guid)] = FormatGUID;
                    _dictFormatters[typeof(byte[])] = FormatBytes;
                }
                return _dictFormatters;
            }
        }
        #endregion

        #region Extension Methods
        /// <summary>
        /// Null and DBNull both give an empty string, so they cannot be told apart from an empty
        /// text value. colSource is only passed on to the formatters, and FormatDateTime is the
        /// only one that reads it. Unregistered types fall back to their own ToString, so an enum
        /// gives its member name.
        /// </summary>
        public static string ValueAsString(this IDatum colSource, object sourceValue)
        {
            // handle special values
            if (sourceValue == null || sourceValue is System.DBNull)
                return string.Empty;
            string strSourceValue = sourceValue as string;
            if (strSourceValue != null)
                return strSourceValue;
            Func<IDatum, object, string> funcFormatter;
            Type typeValue = sourceValue.GetType();
            if (Formatters.TryGetValue(typeValue, out funcFormatter))
                return funcFormatter(colSource, sourceValue);
            return sourceValue.ToString();
        }
        #endregion

        #region Implementation
        private static string FormatChar(IDatum colSource, object objSource)
        {
            return ((char)objSource).ToString();
        }
        /// <summary>
        /// Integers are written with the invariant culture, so the negative sign is always the
        /// invariant one.
        /// </summary>
        private static string FormatInteger(IDatum colSource, object objSource)
        {
            return Convert.ToString(objSource, CultureInfo.InvariantCulture);
        }
        private static string FormatSingle(IDatum colSource, object objSource)
        {
            // "R" gives a string that parses back to the same value. For example, 0.1f gives
            // "0.1", and the invariant culture fixes the decimal separator as '.'.
            return ((Single)objSource).ToString("R", CultureInfo.InvariantCulture);
        }
        private static string FormatDouble(IDatum colSource, object objSource)
        {
            // Uses the same round-trip rule as single. Very large or very small magnitudes are
            // written with an exponent, so 1e20 becomes "1E+20".
            return ((double)objSource).ToString("R", CultureInfo.InvariantCulture);
        }
        private static string FormatDecimal(IDatum colSource, object objSource)
        {
            // Keeps the decimal's scale, so 1.50m gives "1.50".
            return ((decimal)objSource).ToString(CultureInfo.InvariantCulture);
        }
		/// <summary>
		/// Writes hours, minutes and seconds with two digits each, and adds milliseconds only when
		/// they are non-zero. For example, 1 h 2 min 3.004 s gives "01:02:03.004" and 1 h 2 min 3 s
		/// gives "01:02:03". Parts below a millisecond are not written.
		/// </summary>
		private static string FormatTimeSpan(IDatum colSource, object objSource)
		{
			TimeSpan theTimeSpan = (TimeSpan)objSource;
			StringBuilder theBuilder = new StringBuilder();
			theBuilder.Append(theTimeSpan.Hours.ToString("00", System.Globalization.NumberFormatInfo.InvariantInfo));
			theBuilder.Append(':');
			theBuilder.Append(theTimeSpan.Minutes.ToString("00", System.Globalization.NumberFormatInfo.InvariantInfo));
			theBuilder.Append(':');
			theBuilder.Append(theTimeSpan.Seconds.ToString("00", System.Globalization.NumberFormatInfo.InvariantInfo));
			if (theTimeSpan.Milliseconds > 0)
			{
				theBuilder.Append('.');
				theBuilder.Append(theTimeSpan.Milliseconds.ToString("000", System.Globalization.NumberFormatInfo.InvariantInfo));
			}
			return theBuilder.ToString();
		}
		private static string FormatDateTime(IDatum colSource, object objSource)
        {
            StringBuilder theBuilder = new StringBuilder();
            DateTime theDate = (DateTime)objSource;
            // The column's DataType decides which parts are written. Date gives "2020-01-31",
            // Time gives only the clock part, and any other type, Text included, gives both, as in
            // "2020-01-31 13:05:09".
            if (colSource.DataType != StorageType.Time)
            {
                theBuilder.Append(theDate.Year.ToString("0000", System.Globalization.NumberFormatInfo.InvariantInfo));
                theBuilder.Append('-');
                theBuilder.Append(theDate.Month.ToString("00", System.Globalization.NumberFormatInfo.InvariantInfo));
                theBuilder.Append('-');
                theBuilder.Append(theDate.Day.ToString("00", System.Globalization.NumberFormatInfo.InvariantInfo));
            }
            if (colSource.DataType != StorageType.Date && colSource.DataType != StorageType.Time)
                theBuilder.Append(' ');
            if (colSource.DataType != StorageType.Date)
            {
                theBuilder.Append(theDate.Hour.ToString("00", System.Globalization.NumberFormatInfo.InvariantInfo));
                theBuilder.Append(':');
                theBuilder.Append(theDate.Minute.ToString("00", System.Globalization.NumberFormatInfo.InvariantInfo));
                theBuilder.Append(':');
                theBuilder.Append(theDate.Second.ToString("00", System.Globalization.NumberFormatInfo.InvariantInfo));
                // A fraction appears only when milliseconds are non-zero, so 250 ms adds ".250"
                // and a whole second adds nothing. Ticks below a millisecond are dropped.
                if (theDate.Millisecond > 0)
                {
                    theBuilder.Append('.');
                    theBuilder.Append(theDate.Millisecond.ToString("000", System.Globalization.NumberFormatInfo.InvariantInfo));
                }
            }
            return theBuilder.ToString();
        }
        private static string FormatDateTimeOffset(IDatum colSource, object objSource)
        {
            StringBuilder theBuilder = new StringBuilder();
            DateTimeOffset theTime = (DateTimeOffset)objSource;
            theBuilder.Append(theTime.Year.ToString("0000", System.Globalization.NumberFormatInfo.InvariantInfo));
            theBuilder.Append('-');
            theBuilder.Append(theTime.Month.ToString("00", System.Globalization.NumberFormatInfo.InvariantInfo));
            theBuilder.Append('-');
            theBuilder.Append(theTime.Day.ToString("00", System.Globalization.NumberFormatInfo.InvariantInfo));
            theBuilder.Append(' ');
            theBuilder.Append(theTime.Hour.ToString("00", System.Globalization.NumberFormatInfo.InvariantInfo));
            theBuilder.Append(':');
            theBuilder.Append(theTime.Minute.ToString("00", System.Globalization.NumberFormatInfo.InvariantInfo));
            theBuilder.Append(':');
            theBuilder.Append(theTime.Second.ToString("00", System.Globalization.NumberFormatInfo.InvariantInfo));
            if (theTime.Millisecond > 0)
            {
                theBuilder.Append('.');
                theBuilder.Append(theTime.Millisecond.ToString("000", System.Globalization.NumberFormatInfo.InvariantInfo));
            }
            // The offset suffix is always written, a zero or half-hour offset included, e.g.
            // " +05:30", " -00:30" or " +00:00".
            {
                theBuilder.Append(' ');
                // The sign is taken from the whole offset because Hours is 0 for offsets under an
                // hour and would lose it. Abs then makes both the hour and minute parts positive.
                theBuilder.Append((theTime.Offset < TimeSpan.Zero) ? '-' : '+');
                theBuilder.Append(Math.Abs(theTime.Offset.Hours).ToString("00", System.Globalization.NumberFormatInfo.InvariantInfo));
                theBuilder.Append(':');
                theBuilder.Append(Math.Abs(theTime.Offset.Minutes).ToString("00", System.Globalization.NumberFormatInfo.InvariantInfo));
            }
            return theBuilder.ToString();
        }
        private static string FormatBoolean(IDatum colSource, object objSource)
        {
            // bool.ToString gives "True" or "False", which bool.TryParse in DatumConversions reads
            // back.
            return ((bool)objSource).ToString();
        }
        private static string FormatGUID(IDatum colSource, object objSource)
        {
            // Uses the default GUID form: 32 lowercase hex digits in hyphenated groups.
            return ((Guid)objSource).ToString();
        }
        private static string FormatBytes(IDatum colSource, object objSource)
        {
            // An empty array gives an empty string, which the DatumConversions parsers treat as
            // empty input and return as null.
            byte[] theBytes = objSource as byte[];
            if (theBytes != null)
                return Convert.ToBase64String(theBytes, 0, theBytes.Length, Base64FormattingOptions.None);
            return string.Empty;
        }
        #endregion
    }
}
