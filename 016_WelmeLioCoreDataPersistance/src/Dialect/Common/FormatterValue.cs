/*
 * Renders CLR values as SQL literal text for the dialect held by the data factory. ToValue maps
 * null and DBNull to the dialect's null text, then looks up a formatter by the value's exact
 * runtime type in a table built on first use. A type with no entry, such as any enum, falls back
 * to its own ToString() without quotes. Strings, chars, times, dates and GUIDs are wrapped in
 * single quotes, and numbers use the invariant culture so that the decimal separator is always a
 * dot. Booleans become 1 or 0, and byte arrays become hex.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using WelmeLio.Core.Data.Dialect.Interface;
using WelmeLio.Core.Data.Helper;

namespace WelmeLio.Core.Data.Dialect.Common {
	public class FormatterValue : IFormatterValue {

		#region "Attributes"

		private readonly IDataObjectFactory _dataFactory;

		// ReSharper disable once ConvertToAutoPropertyWhenPossible
		private Dictionary<Type, Action<StringBuilder, object>> _dictFormatters;

		#endregion

		#region "Constructors"

		public FormatterValue(IDataObjectFactory dataFactory) {
			this._dataFactory = dataFactory;
		}

		#endregion

		#region "Properties"

		/// <summary>
		/// The table is filled on the first read and reused afterwards. All the integer widths
		/// share FormatInteger, and a boxed nullable arrives as its underlying type, so int? 5
		/// formats like int 5.
		/// </summary>
		private Dictionary<Type, Action<StringBuilder, object>> Formatters {
			get {
				if (this._dictFormatters == null) {
					this._dictFormatters = new Dictionary<Type, Action<StringBuilder, object>>();
					this._dictFormatters[typeof(string)] = this.FormatString;
					this._dictFormatters[typeof(char)] = this.FormatChar;
					this._dictFormatters[typeof(sbyte)] = this.FormatInteger;
					this._dictFormatters[typeof(short)] = this.FormatInteger;
					this._dictFormatters[typeof(int)] = this.FormatInteger;
					this._dictFormatters[typeof(long)] = this.FormatInteger;
					this._dictFormatters[typeof(byte)] = this.FormatInteger;
					this._dictFormatters[typeof(ushort)] = this.FormatInteger;
					this._dictFormatters[typeof(uint)] = this.FormatInteger;
					this._dictFormatters[typeof(ulong)] = this.FormatInteger;
					this._dictFormatters[typeof(float)] = this.FormatSingle;
					this._dictFormatters[typeof(double)] = this.FormatDouble;
					this._dictFormatters[typeof(decimal)] = this.FormatDecimal;
					this._dictFormatters[typeof(TimeSpan)] = this.FormatTimeSpan;
					this._dictFormatters[typeof(DateTime)] = this.FormatDateTime;
					this._dictFormatters[typeof(DateTimeOffset)] = this.FormatDateTimeOffset;
					this._dictFormatters[typeof(bool)] = this.FormatBoolean;
					this._dictFormatters[typeof(Guid)] = this.FormatGUID;
					this._dictFormatters[typeof(byte[])] = this.FormatBytes;
				}
				return this._dictFormatters;
			}
		}

		#endregion

		#region "Conversion"

		public string ToValue(object sourceValue) {
			if ((sourceValue == null) || (sourceValue is DBNull)) {
				return this._dataFactory.Dialect.NullText;
			}
			var valueType = sourceValue.GetType();
			if (Formatters.TryGetValue(valueType, out var formatter)) {
				var output = new StringBuilder();
				formatter(output, sourceValue);
				return output.ToString();
			}
			return sourceValue.ToString();
		}

		/// <summary>
		/// Passes the query text and the open-breaks flag straight to the MakeWildcardParam string
		/// extension and returns its result.
		/// </summary>
		public string ToQueryParameter(string strQuery, bool bOpenBreaks) {
			return strQuery.MakeWildcardParam(bOpenBreaks);
		}

		/// <summary>
		/// Wraps the text in single quotes and doubles each quote inside, so it's becomes 'it''s'
		/// and an empty string becomes ''.
		/// </summary>
		private void FormatString(StringBuilder stringBuilder, object objSource) {
			var strSource = objSource as string;
			if (strSource != null) {
				var iCounter = 0;
				stringBuilder.Append('\'');
				while (iCounter < strSource.Length) {
					var cCharacter = strSource[iCounter];
					if (cCharacter == '\'') {
						stringBuilder.Append('\'');
					}
					stringBuilder.Append(cCharacter);
					iCounter++;
				}
				stringBuilder.Append('\'');
			}
		}

		private void FormatChar(StringBuilder stringBuilder, object objSource) {
			stringBuilder.Append('\'');
			// A char is quoted and a quote inside it is doubled.
			if ((char)objSource == '\'') {
				stringBuilder.Append('\'');
			}
			stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}", objSource);
			stringBuilder.Append('\'');
		}

		/// <summary>
		/// Every integer width, signed or not, writes plain digits, with a leading minus for
		/// negative values.
		/// </summary>
		private void FormatInteger(StringBuilder stringBuilder, object objSource) {
			stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}", objSource);
		}

		/// <summary>
		/// The "R" format keeps enough digits to parse back to the same value, so 0.1f gives 0.1
		/// and 1e20 gives 1E+20.
		/// </summary>
		private void FormatSingle(StringBuilder stringBuilder, object objSource) {
			stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0:R}", objSource);
		}

		private void FormatDouble(StringBuilder stringBuilder, object objSource) {
			stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0:R}", objSource);
		}

		/// <summary>
		/// Decimals keep their scale, so 1.50m gives 1.50.
		/// </summary>
		private void FormatDecimal(StringBuilder stringBuilder, object objSource) {
			stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}", objSource);
		}

		/// <summary>
		/// Only the Hours, Minutes and Seconds components are written, so any day part is dropped:
		/// 26 hours gives '02:00:00'. Milliseconds follow only when nonzero, as in '01:02:03.045'.
		/// </summary>
		private void FormatTimeSpan(StringBuilder stringBuilder, object objSource) {
			var tsSource = (TimeSpan)objSource;
			stringBuilder.Append('\'');
			stringBuilder.Append(tsSource.Hours.ToString("00", NumberFormatInfo.InvariantInfo));
			stringBuilder.Append(':');
			stringBuilder.Append(tsSource.Minutes.ToString("00", NumberFormatInfo.InvariantInfo));
			stringBuilder.Append(':');
			stringBuilder.Append(tsSource.Seconds.ToString("00", NumberFormatInfo.InvariantInfo));
			if (tsSource.Milliseconds > 0) {
				stringBuilder.Append('.');
				stringBuilder.Append(tsSource.Milliseconds.ToString("000", NumberFormatInfo.InvariantInfo));
			}
			stringBuilder.Append('\'');
		}

		/// <summary>
		/// Writes yyyy-MM-dd, and adds HH:mm:ss only when the time of day is nonzero, then .fff
		/// only when the milliseconds are nonzero. Ticks below a millisecond and the DateTime kind
		/// are not written, so midnight gives a date-only literal.
		/// </summary>
		private void FormatDateTime(StringBuilder stringBuilder, object objSource) {
			var dtValue = (DateTime)objSource;
			var tsValue = dtValue.TimeOfDay;
			stringBuilder.Append('\'');
			stringBuilder.Append(dtValue.Year.ToString("0000", NumberFormatInfo.InvariantInfo));
			stringBuilder.Append('-');
			stringBuilder.Append(dtValue.Month.ToString("00", NumberFormatInfo.InvariantInfo));
			stringBuilder.Append('-');
			stringBuilder.Append(dtValue.Day.ToString("00", NumberFormatInfo.InvariantInfo));
			if (tsValue != TimeSpan.Zero) {
				stringBuilder.Append(' ');
				stringBuilder.Append(tsValue.Hours.ToString("00", NumberFormatInfo.InvariantInfo));
				stringBuilder.Append(':');
				stringBuilder.Append(tsValue.Minutes.ToString("00", NumberFormatInfo.InvariantInfo));
				stringBuilder.Append(':');
				stringBuilder.Append(tsValue.Seconds.ToString("00", NumberFormatInfo.InvariantInfo));
				if (dtValue.Millisecond > 0) {
					stringBuilder.Append('.');
					stringBuilder.Append(tsValue.Milliseconds.ToString("000", NumberFormatInfo.InvariantInfo));
				}
			}
			stringBuilder.Append('\'');
		}

		/// <summary>
		/// The date and time written are the offset's own clock time, not converted to UTC.
		/// </summary>
		private void FormatDateTimeOffset(StringBuilder stringBuilder, object objSource) {
			var dtoSource = (DateTimeOffset)objSource;
			var tsValue = dtoSource.TimeOfDay;
			stringBuilder.Append('\'');
			stringBuilder.Append(dtoSource.Year.ToString("0000", NumberFormatInfo.InvariantInfo));
			stringBuilder.Append('-');
			stringBuilder.Append(dtoSource.Month.ToString("00", NumberFormatInfo.InvariantInfo));
			stringBuilder.Append('-');
			stringBuilder.Append(dtoSource.Day.ToString("00", NumberFormatInfo.InvariantInfo));
			stringBuilder.Append(' ');
			// The time is written when nonzero or when a nonzero offset, +00:30 included, follows it.
			if ((tsValue != TimeSpan.Zero) || (dtoSource.Offset != TimeSpan.Zero)) {
				stringBuilder.Append(' ');
				stringBuilder.Append(tsValue.Hours.ToString("00", NumberFormatInfo.InvariantInfo));
				stringBuilder.Append(':');
				stringBuilder.Append(tsValue.Minutes.ToString("00", NumberFormatInfo.InvariantInfo));
				stringBuilder.Append(':');
				stringBuilder.Append(tsValue.Seconds.ToString("00", NumberFormatInfo.InvariantInfo));
				if (dtoSource.Millisecond > 0) {
					stringBuilder.Append('.');
					stringBuilder.Append(tsValue.Milliseconds.ToString("000", NumberFormatInfo.InvariantInfo));
				}
			}
			if (dtoSource.Offset != TimeSpan.Zero) {
				stringBuilder.Append(' ');
				// The sign comes from the whole offset, and both parts are made positive. An
				// offset of -5:30, whose Hours is -5 and Minutes is -30, is written -05:30.
				stringBuilder.Append(dtoSource.Offset < TimeSpan.Zero ? '-' : '+');
				stringBuilder.Append(
					Math.Abs(dtoSource.Offset.Hours).ToString("00", NumberFormatInfo.InvariantInfo));
				stringBuilder.Append(':');
				stringBuilder.Append(Math.Abs(dtoSource.Offset.Minutes).ToString("00", NumberFormatInfo.InvariantInfo));
			}
			stringBuilder.Append('\'');
		}

		/// <summary>
		/// Any value equal to true gives 1, and everything else gives 0.
		/// </summary>
		private void FormatBoolean(StringBuilder stringBuilder, object objSource) {
			if (Equals(objSource, true)) {
				stringBuilder.Append("1");
			} else {
				stringBuilder.Append("0");
			}
		}

		/// <summary>
		/// Uses the Guid's default 36-character hyphenated form inside single quotes.
		/// </summary>
		private void FormatGUID(StringBuilder stringBuilder, object objSource) {
			stringBuilder.Append('\'');
			stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}", objSource);
			stringBuilder.Append('\'');
		}

		/// <summary>
		/// Bytes become uppercase hex pairs inside the dialect's binary prefix and suffix, so
		/// { 0x0A, 0xFF } gives X'0AFF', or 0x0AFF for SQL Server. An empty array gives X'' or 0x.
		/// </summary>
		private void FormatBytes(StringBuilder stringBuilder, object objSource) {
			var arrBytes = objSource as byte[];
			if (arrBytes != null) {
				stringBuilder.Append(this._dataFactory.Dialect.BinaryPrefix);
				for (var iPart = 0; iPart < arrBytes.Length; iPart++) {
					stringBuilder.AppendFormat("{0:X2}", arrBytes[iPart]);
				}
				stringBuilder.Append(this._dataFactory.Dialect.BinarySuffix);
			}
		}

		#endregion

	}
}
