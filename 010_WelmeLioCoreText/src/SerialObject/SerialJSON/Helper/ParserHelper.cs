/*
 * Turns JSON value text into .NET values, either for a known member type (TypeMeta and its
 * ValueCode) or from the kind of token alone (TypeHint). The date and time parsers share one way
 * of reading. They walk an index through the text, read a run of digits with
 * ParseNextIntegerNoSign (which reports how many digits it took), and step over exactly one
 * separator character of any kind. The integer readers come in lenient forms, which skip
 * characters that are not digits, and Try forms, which fail on them.
 */
using System;
using System.Globalization;
using WelmeLio.Core.Text.SerialObject.Accessor;
using WelmeLio.Core.Text.SerialObject.SerialJSON.Input;
using ValueCode = WelmeLio.Core.Text.Serialisation.Accessor.ValueCode;

namespace WelmeLio.Core.Text.SerialObject.SerialJSON.Helper
{
	public static class ParserHelper
	{
		/// <summary>
		/// The literal text null gives null for every type, and with no TypeMeta the text is
		/// returned unchanged. A ValueCode not listed in the switch, or a number that fails to
		/// parse, leaves the result null.
		/// </summary>
		public static object Parse(TypeMeta typeMeta, String strSource)
		{
			if (strSource == "null")
				return null;
			if (typeMeta == null)
				return strSource;
			object objRetVal = null;
			switch (typeMeta.ValueType)
			{
				case ValueCode.Boolean:
					// Empty text stays null, and any text other than true, in any case, becomes
					// false, so "yes" gives false.
					if (!String.IsNullOrEmpty(strSource))
						objRetVal = (String.Compare(strSource, Boolean.TrueString, StringComparison.OrdinalIgnoreCase) == 0);
					break;
				case ValueCode.Char:
					if (!String.IsNullOrEmpty(strSource))
						objRetVal = strSource[0];
					break;
				case ValueCode.Int8:
					// Reads a long while skipping stray characters, then narrows it to the
					// member's size with a cast.
					objRetVal = (SByte)ParseInteger(strSource);
					break;
				case ValueCode.Int16:
					objRetVal = (Int16)ParseInteger(strSource);
					break;
				case ValueCode.Int32:
					objRetVal = (Int32)ParseInteger(strSource);
					break;
				case ValueCode.Int64:
					objRetVal = ParseInteger(strSource);
					break;
				case ValueCode.UInt8:
					objRetVal = (Byte)ParseUnsignedInteger(strSource);
					break;
				case ValueCode.UInt16:
					objRetVal = (UInt16)ParseUnsignedInteger(strSource);
					break;
				case ValueCode.UInt32:
					objRetVal = (UInt32)ParseUnsignedInteger(strSource);
					break;
				case ValueCode.UInt64:
					objRetVal = ParseUnsignedInteger(strSource);
					break;
				case ValueCode.Single:
					Single fltValue;
					// Uses the invariant culture, so '.' is the decimal point whatever the current
					// culture.
					if (Single.TryParse(strSource, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out fltValue))
						objRetVal = fltValue;
					break;
				case ValueCode.Double:
					Double dblValue;
					if (Double.TryParse(strSource, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out dblValue))
						objRetVal = dblValue;
					break;
				case ValueCode.Decimal:
					Decimal decValue;
					if (Decimal.TryParse(strSource, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out decValue))
						objRetVal = decValue;
					break;
				case ValueCode.TimeSpan:
					objRetVal = ParseTimeSpan(strSource);
					break;
				case ValueCode.DateTime:
					objRetVal = ParseDateTime(strSource);
					break;
				case ValueCode.DateTimeOffset:
					objRetVal = ParseDateTimeOffset(strSource);
					break;
				case ValueCode.String:
					objRetVal = strSource;
					break;
				case ValueCode.Enum:
					try
					{
						objRetVal = ParseEnum(typeMeta.Return, strSource);
					}
					catch
					{
					}
					break;
				case ValueCode.Guid:
					objRetVal = ParseGuid(strSource);
					break;
				case ValueCode.ByteArray:
					// Text that is not valid Base64 makes Convert.FromBase64String throw
					// FormatException.
					objRetVal = Convert.FromBase64String(strSource);
					break;
				case ValueCode.Unknown:
					objRetVal = strSource;
					break;
			}
			//Return the object
			return objRetVal;
		}

		/// <summary>
		/// Empty text and the literal null give null. A Fraction that does not parse, and any hint
		/// not handled below, return the text itself.
		/// </summary>
		public static object Parse(TypeHint typeHint, String strSource)
		{
			if (strSource == "null")
				return null;
			if (String.IsNullOrEmpty(strSource))
				return null;
			switch (typeHint)
			{
				case TypeHint.Number:
					// Number tokens become a long through the lenient ParseInteger(string).
					return ParseInteger(strSource);
				case TypeHint.Fraction:
					Decimal decRetValue;
					if (Decimal.TryParse(strSource, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out decRetValue))
						return decRetValue;
					break;
				case TypeHint.Text:
					// Only "true" and "false", in any case, become a bool; any other text is kept
					// as it is.
					if (String.Compare(strSource, bool.TrueString, StringComparison.OrdinalIgnoreCase) == 0)
						return true;
					else if (String.Compare(strSource, bool.FalseString, StringComparison.OrdinalIgnoreCase) == 0)
						return false;
					break;
			}
			return strSource;
		}

		/// <summary>
		/// Matching is case-insensitive and accepts what Enum.Parse accepts, such as names or
		/// numeric text. Any failure gives null instead of an exception.
		/// </summary>
		public static object ParseEnum(Type typeEnum, string strSource)
		{
			try
			{
				return Enum.Parse(typeEnum, strSource, true);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Text over 30 characters goes to the Guid string constructor, as for the 36-character
		/// hyphenated form. Shorter text is read as Base64 of the 16 Guid bytes, which takes 24
		/// characters.
		/// </summary>
		public static Guid ParseGuid(String strSource)
		{
			if (strSource.Length > 30)
				return new Guid(strSource);
			return new Guid(Convert.FromBase64String(strSource));
		}

		/// <summary>
		/// Reads [-][d.]H:m:s with optional .fff; each separator is skipped as exactly one
		/// character of any kind.
		/// </summary>
		public static TimeSpan ParseTimeSpan(String strSource)
		{
			//Tracker
			int intIndex = 0;
			//HH
			int intDays = 0;
			// Trace for "1.02:03:04.5": hours reads 1 and stops at '.', so days becomes 1. Hours
			// then reads 2, one character is skipped before each of minutes 3 and seconds 4, and
			// the fraction "5" scales to 500 ms.
			int intHours, intMinutes, intSeconds;
			int intMilliSeconds = 0;
			// The sign is read once at the front and applied to the whole span by Negate, so
			// "-1:00:00" gives minus one hour.
			bool blnNegative = (strSource.Length > 0) && (strSource[0] == '-');
			if (blnNegative)
				intIndex++;
			intIndex += ParseNextIntegerNoSign(strSource, intIndex, out intHours);
			// A '.' after the first number marks it as days, as in "1.02:03:04".
			if ((intIndex < strSource.Length) && (strSource[intIndex] == '.'))
			{
				intDays = intHours;
				intIndex++;
				intIndex += ParseNextIntegerNoSign(strSource, intIndex, out intHours);
			}
			// Steps over one separator without checking it, so "1-02-03" reads the same as
			// "1:02:03".
			intIndex++;
			intIndex += ParseNextIntegerNoSign(strSource, intIndex, out intMinutes);
			intIndex++;
			intIndex += ParseNextIntegerNoSign(strSource, intIndex, out intSeconds);
			if ((intIndex < strSource.Length) && (strSource[intIndex] == '.'))
			{
				intIndex++;
				int intFractionDigits = ParseNextIntegerNoSign(strSource, intIndex, out intMilliSeconds);
				intIndex += intFractionDigits;
				intMilliSeconds = ScaleFraction(intMilliSeconds, intFractionDigits);
			}
			// The fraction digits are scaled to milliseconds, so "1:02:03.5" gives 500 ms.
			TimeSpan tsResult = new TimeSpan(intDays, intHours, intMinutes, intSeconds, intMilliSeconds);
			return blnNegative ? tsResult.Negate() : tsResult;
		}

		/// <summary>
		/// Reads year, month and day, then reads the time only if any text follows the day. One
		/// character of any kind, such as a space or 'T', separates date from time. Text ending in
		/// 'Z' is taken as UTC and converted to local time; otherwise the result's Kind is
		/// Unspecified. Out-of-range fields make the DateTime constructor throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static DateTime ParseDateTime(String strSource)
		{
			//Tracker
			int intIndex = 0;
			//YYYY-MM-DD HH:mm:ss.fff
			int intYear, intMonth, intDay;
			int intHours = 0;
			int intMinutes = 0;
			int intSeconds = 0;
			int intMilliSeconds = 0;
			bool blnUTC = false;
			intIndex += ParseNextIntegerNoSign(strSource, intIndex, out intYear);
			intIndex++;
			intIndex += ParseNextIntegerNoSign(strSource, intIndex, out intMonth);
			intIndex++;
			intIndex += ParseNextIntegerNoSign(strSource, intIndex, out intDay);
			if (intIndex < strSource.Length)
			{
				intIndex++;
				intIndex += ParseNextIntegerNoSign(strSource, intIndex, out intHours);
				intIndex++;
				intIndex += ParseNextIntegerNoSign(strSource, intIndex, out intMinutes);
				intIndex++;
				intIndex += ParseNextIntegerNoSign(strSource, intIndex, out intSeconds);
			}
			if ((intIndex < strSource.Length) && (strSource[intIndex] == '.'))
			{
				intIndex++;
				int intFractionDigits = ParseNextIntegerNoSign(strSource, intIndex, out intMilliSeconds);
				intIndex += intFractionDigits;
				// Scales the digits to three places, e.g. 1234567 becomes 123 and "5" becomes
				// 500 ms.
				intMilliSeconds = ScaleFraction(intMilliSeconds, intFractionDigits);
			}
			// Only the last character is checked, so a 'Z' anywhere else has no effect.
			if (strSource[strSource.Length - 1] == 'Z')
				blnUTC = true;
			if (!blnUTC)
				return new DateTime(intYear, intMonth, intDay, intHours, intMinutes, intSeconds, intMilliSeconds);
			else
				return new DateTime(intYear, intMonth, intDay, intHours, intMinutes, intSeconds, intMilliSeconds, DateTimeKind.Utc).ToLocalTime();
		}

		/// <summary>
		/// Reads the same date and time layout as ParseDateTime, then an optional offset; with no
		/// offset text the offset is zero. A trailing 'Z' is skipped as the separator, and the
		/// empty rest reads as 0 hours and 0 minutes, which also gives a zero offset.
		/// </summary>
		public static DateTimeOffset ParseDateTimeOffset(String strSource)
		{
			//Tracker
			int intIndex = 0;
			//YYYY-MM-DD HH:mm:ss.fff
			//--HH:mm
			int intYear, intMonth, intDay;
			int intHours = 0;
			int intMinutes = 0;
			int intSeconds = 0;
			int intMilliSeconds = 0;
			TimeSpan tsOffset = TimeSpan.Zero;
			intIndex += ParseNextIntegerNoSign(strSource, intIndex, out intYear);
			intIndex++;
			intIndex += ParseNextIntegerNoSign(strSource, intIndex, out intMonth);
			intIndex++;
			intIndex += ParseNextIntegerNoSign(strSource, intIndex, out intDay);
			if (intIndex < strSource.Length)
			{
				intIndex++;
				intIndex += ParseNextIntegerNoSign(strSource, intIndex, out intHours);
				intIndex++;
				intIndex += ParseNextIntegerNoSign(strSource, intIndex, out intMinutes);
				intIndex++;
				intIndex += ParseNextIntegerNoSign(strSource, intIndex, out intSeconds);
			}
			if ((intIndex < strSource.Length) && (strSource[intIndex] == '.'))
			{
				intIndex++;
				int intFractionDigits = ParseNextIntegerNoSign(strSource, intIndex, out intMilliSeconds);
				intIndex += intFractionDigits;
				intMilliSeconds = ScaleFraction(intMilliSeconds, intFractionDigits);
			}
			// Whatever follows the time is read as an offset: one separator is skipped unless it
			// is a sign, then signed hours, one separator, minutes.
			if (intIndex < strSource.Length)
			{
				if ((strSource[intIndex] != '+') && (strSource[intIndex] != '-'))
					intIndex++;
				bool blnOffsetNegative = (intIndex < strSource.Length) && (strSource[intIndex] == '-');
				bool blnOffsetSign = blnOffsetNegative || ((intIndex < strSource.Length) && (strSource[intIndex] == '+'));
				int intOffsetHours;
				// For "+02:00" the index starts on '+', and ParseNextInteger counts only the two
				// digits, so the index lands on the last digit. The sign step then moves it to
				// ':', and the next step moves it onto the minutes.
				intIndex += ParseNextInteger(strSource, intIndex, out intOffsetHours);
				if (blnOffsetSign)
					intIndex++;
				intIndex++;
				int intOffsetMinutes;
				intIndex += ParseNextIntegerNoSign(strSource, intIndex, out intOffsetMinutes);
				// The minutes take the sign of the offset, e.g. "-05:30" gives -5:30.
				tsOffset = new TimeSpan(intOffsetHours, blnOffsetNegative ? -intOffsetMinutes : intOffsetMinutes, 0);
			}
			return new DateTimeOffset(intYear, intMonth, intDay, intHours, intMinutes, intSeconds, intMilliSeconds, tsOffset);
		}

		/// <summary>
		/// Keeps the leading digits of a positive value. The digit count is floor(log10) + 1, and
		/// any digits beyond length are divided away, so 123456 with length 3 gives 123 while 12
		/// stays 12.
		/// </summary>
		public static int TruncateInteger(int source, int length)
		{
			int intRet;
			var intDistance = (int)Math.Floor(Math.Log10(source) + 1) - length;
			if (intDistance > 0)
				intRet = (int)Math.Floor(source / Math.Pow(10, intDistance));
			else
				intRet = source;
			return intRet;
		}

		/// <summary>
		/// Brings a fraction read as an integer to three digits: "05" (value 5, two digits) becomes
		/// 50 ms, and no digits at all gives 0.
		/// </summary>
		private static int ScaleFraction(int value, int digits)
		{
			while (digits < 3)
			{
				value *= 10;
				digits++;
			}
			while (digits > 3)
			{
				value /= 10;
				digits--;
			}
			return value;
		}

		/// <summary>
		/// Reads exactly count characters from index and ignores anything that is not a digit or a
		/// sign. The last sign seen decides, and it applies to the whole value, so "1-2" gives -12.
		/// If index plus count runs past the string, the indexer throws IndexOutOfRangeException.
		/// </summary>
		public static int ParseInteger(String strSource, int index, int count)
		{
			int intRet = 0;
			bool blnInverse = false;
			for (int i = 0; i < count; i++, index++)
			{
				var chrTmp = strSource[index];
				switch (chrTmp)
				{
					case '-':
						blnInverse = true;
						break;
					case '+':
						blnInverse = false;
						break;
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
						intRet *= 10;
						intRet += (chrTmp - '0');
						break;
				}
			}
			if (blnInverse)
				intRet = -intRet;
			return intRet;
		}

		/// <summary>
		/// Like the overload above but with no sign handling: every non-digit in the range is
		/// skipped, so "1:2" with count 3 gives 12.
		/// </summary>
		public static int ParseIntegerNoSign(String strSource, int index, int count)
		{
			int intRet = 0;
			for (int i = 0; i < count; i++, index++)
			{
				var chrTmp = strSource[index];
				switch (chrTmp)
				{
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
						intRet *= 10;
						intRet += (chrTmp - '0');
						break;
				}
			}
			return intRet;
		}

		/// <summary>
		/// Returns the number of digits consumed, not counting signs, and stops at the first
		/// character that is neither a digit nor a sign. The result carries the last sign seen. The
		/// date parsers add the returned count to their index.
		/// </summary>
		public static int ParseNextInteger(String strSource, int index, out int result)
		{
			int intRet = 0;
			bool blnInverse = false;
			result = 0;
			for (int i = index; i < strSource.Length; i++)
			{
				var chrTmp = strSource[i];
				switch (chrTmp)
				{
					case '-':
						blnInverse = true;
						break;
					case '+':
						blnInverse = false;
						break;
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
						result *= 10;
						result += (chrTmp - '0');
						intRet++;
						break;
					default:
						result = (blnInverse ? result * -1 : result);
						return intRet;
				}
			}
			result = (blnInverse ? result * -1 : result);
			return intRet;
		}

		/// <summary>
		/// Returns how many digits it read and stops at the first non-digit. An index at or past
		/// the end gives 0 with result 0, which is how missing trailing fields become zero.
		/// </summary>
		public static int ParseNextIntegerNoSign(String strSource, int index, out int result)
		{
			int intRet = 0;
			result = 0;
			for (int i = index; i < strSource.Length; i++)
			{
				var chrTmp = strSource[i];
				switch (chrTmp)
				{
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
						result *= 10;
						result += (chrTmp - '0');
						intRet++;
						break;
					default:
						return intRet;
				}
			}
			return intRet;
		}

		/// <summary>
		/// Skips all non-digit characters, and a sign counts only before the first digit, so
		/// "-12-3" gives -123 and "a1b2" gives 12.
		/// </summary>
		public static long ParseInteger(String strSource)
		{
			long intRet = 0;
			int intCount = 0;
			bool blnInverse = false;
			foreach (var chrTmp in strSource)
			{
				switch (chrTmp)
				{
					case '-':
						if (intCount == 0)
						{
							blnInverse = true;
						}
						continue;
					case '+':
						if (intCount == 0)
						{
							blnInverse = false;
						}
						continue;
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
						intRet *= 10;
						intRet += (chrTmp - '0');
						intCount++;
						break;
				}
			}
			if (blnInverse)
				intRet = -intRet;
			return intRet;
		}

		/// <summary>
		/// Collects every decimal digit in the text and skips everything else, including any sign,
		/// so "-42" gives 42.
		/// </summary>
		public static UInt64 ParseUnsignedInteger(String strSource)
		{
			UInt64 intRet = 0;
			int intCount = 0;
			foreach (var chrTmp in strSource)
			{
				switch (chrTmp)
				{
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
						intRet *= 10;
						intRet += (UInt32)(chrTmp - '0');
						intCount++;
						break;
				}
			}
			return intRet;
		}

		/// <summary>
		/// Signs are allowed only before the first digit, and any other character returns false.
		/// Empty text, or a lone sign, returns true with 0.
		/// </summary>
		public static bool TryParseInteger(String strSource, out long intRet)
		{
			int intCount = 0;
			bool blnInverse = false;
			intRet = 0;
			foreach (var chrTmp in strSource)
			{
				switch (chrTmp)
				{
					case '-':
						if (intCount == 0)
						{
							blnInverse = true;
							continue;
						}
						else
						{
							return false;
						}
					case '+':
						if (intCount == 0)
						{
							blnInverse = false;
							continue;
						}
						else
						{
							return false;
						}
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
						intRet *= 10;
						intRet += (chrTmp - '0');
						intCount++;
						break;
					default:
						return false;
				}
			}
			if (blnInverse)
				intRet = -intRet;
			return true;
		}

		/// <summary>
		/// Accepts digits only, so any sign or other character returns false. Empty text returns
		/// true with 0.
		/// </summary>
		public static bool TryParseUnsignedInteger(String strSource, out UInt64 intRet)
		{
			int intCount = 0;
			intRet = 0;
			foreach (var chrTmp in strSource)
			{
				switch (chrTmp)
				{
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
						intRet *= 10;
						intRet += (UInt32)(chrTmp - '0');
						intCount++;
						break;
					default:
						return false;
				}
			}
			return true;
		}
	}
}
