/*
 * Turns the raw text of JSON tokens back into .NET values. Parse with a TypeMeta picks a
 * conversion from the value code, and Parse with a TypeHint does so when only the token's rough
 * kind is known; both turn the literal null into null first. Below them sit hand-written scanners
 * for integers and for the date, time and GUID forms that FormatterHelper writes. The Next
 * variants read digits from a position and return how many they consumed; the date and time
 * parsers add that count to a running index and skip each separator by position. The whole-string
 * integer parsers skip non-digit characters, while the Try variants reject them.
 */
using System;
using WelmeLio.Core.Text.Serialisation.Accessor;
using WelmeLio.Core.Text.Serialisation.JSON.Input;
using System.Globalization;

namespace WelmeLio.Core.Text.Serialisation.JSON.Helper
{
    public static class ParserHelper
    {
        /// <summary>
        /// Unconvertible input mostly yields null rather than an exception: empty bool or char
        /// text, a failed float, double or decimal parse, an unknown enum name and a value code
        /// with no case all give null.
        /// </summary>
        public static object Parse(TypeMeta typeMeta, string strSource)
        {
            //Since the source just contains a null, we don't care about the typemeta
            if (strSource == "null")
            {
                return null;
            }

            //If typemeta is null, just send back the string.
            if (typeMeta == null)
            {
                return strSource;
            }

            object objRetVal = null;

            switch (typeMeta.ValueType)
            {
                case ValueCode.Boolean:
                    if (!string.IsNullOrEmpty(strSource))
                    {
                        // Only true, in any letter case, gives true; any other nonempty text, such
                        // as yes or 1, gives false.
                        objRetVal = ( string.Compare(strSource, bool.TrueString, StringComparison.OrdinalIgnoreCase) == 0);
                    }
                    break;

                case ValueCode.Char:
                    if (!string.IsNullOrEmpty(strSource))
                    {
                        objRetVal = strSource[0];
                    }
                    break;

                case ValueCode.Int8:
                    // ParseInteger reads the text as a long, and the cast then narrows it to the
                    // target size; for Int8, "-12" gives -12.
                    objRetVal = (sbyte)ParseInteger(strSource);
                    break;

                case ValueCode.Int16:
                    objRetVal = (short) ParseInteger(strSource);
                    break;

                case ValueCode.Int32:
                    objRetVal = (int) ParseInteger(strSource);
                    break;

                case ValueCode.Int64:
                    objRetVal = ParseInteger(strSource);
                    break;

                case ValueCode.UInt8:
                    // ParseUnsignedInteger skips every non-digit, a minus sign included, so "-5"
                    // gives 5 before the cast.
                    objRetVal = (byte) ParseUnsignedInteger(strSource);
                    break;

                case ValueCode.UInt16:
                    objRetVal = (ushort) ParseUnsignedInteger(strSource);
                    break;

                case ValueCode.UInt32:
                    objRetVal = (uint) ParseUnsignedInteger(strSource);
                    break;

                case ValueCode.UInt64:
                    objRetVal = ParseUnsignedInteger(strSource);
                    break;

                case ValueCode.Single:
                {
                    float fValue;
                    if (float.TryParse(strSource, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out fValue))
                    {
                        objRetVal = fValue;
                    }
                }
                    break;

                case ValueCode.Double:
                {
                    double dValue;
                    if (double.TryParse(strSource, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out dValue))
                    {
                        objRetVal = dValue;
                    }
                }
                    break;

                case ValueCode.Decimal:
                {
                    decimal decValue;
                    if (decimal.TryParse(strSource, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out decValue))
                    {
                        objRetVal = decValue;
                    }
                }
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
                    {
                        try
                        {
                            // ParseEnum already returns null on failure, so objRetVal stays null
                            // for a name the enum lacks.
                            objRetVal = ParseEnum(typeMeta.Return, strSource);
                        }
                        catch
                        {
                            //It's expected that some enums may fail to parse
                        }
                    }

                    break;

                case ValueCode.Guid:
                    objRetVal = ParseGuid(strSource);
                    break;

                case ValueCode.ByteArray:
                    // FromBase64String raises FormatException for text that is not base64, and
                    // nothing here catches it.
                    objRetVal = Convert.FromBase64String(strSource);
                    break;

                case ValueCode.Unknown:
                    objRetVal = strSource;
                    break;
            }

            return objRetVal;
        }

		/// <summary>
		/// Empty text and the literal null give null. Number gives a long, and Fraction gives a
		/// decimal when the text parses. Every other case, including a Fraction that fails to
		/// parse, returns the text itself.
		/// </summary>
		public static object Parse(TypeHint typeHint, string strSource)
		{
			//Since the source just contains a null, we don't care about the typemeta
			if (strSource == "null")
			{
				return null;
			}
            if(string.IsNullOrEmpty(strSource))
            {
                return null;
            }

			switch (typeHint)
			{
				case TypeHint.Number:
					// ParseInteger skips non-digit characters, so "1,000" gives 1000 as a long.
					return ParseInteger(strSource);
				case TypeHint.Fraction:
					{
						decimal decValue;
						if (decimal.TryParse(strSource, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out decValue))
						{
							return decValue;
						}
					}
					break;
				case TypeHint.Text:
					{
						// Only "true" and "false", in any case, become a bool; any other text is
						// kept as it is.
						if (string.Compare(strSource, "true", StringComparison.OrdinalIgnoreCase) == 0)
							return true;
						else if (string.Compare(strSource, "false", StringComparison.OrdinalIgnoreCase) == 0)
							return false;
 					}
					break;
			}
			return strSource;
		}

        /// <summary>
        /// Case is ignored, and Enum.Parse also takes numeric text and comma-separated flag names
        /// such as "read, write". Any failure, including null or an unknown name, returns null.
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
        /// Text longer than 30 characters goes to the Guid string constructor, such as the
        /// 36-character hyphenated form. Shorter text is taken as base64, whose 24 characters
        /// decode to the 16 bytes the byte-array constructor requires.
        /// </summary>
        public static Guid ParseGuid(string strSource)
        {
            if (strSource.Length > 30) // guid
            {
                return new Guid(strSource);
            }

            return new Guid(Convert.FromBase64String(strSource));
        }

		/// <summary>
		/// Tracing "-1.02:03:04.5": the minus sets negative and moves index to 1. The 1 is first
		/// read as hour, but the '.' after it moves that value to day, and 02 becomes the hour.
		/// Each ++ below skips one separator without checking it, giving minute 3 and second 4. The
		/// one-digit fraction 5 scales to 500 ms, and the result 1.02:03:04.500 is then negated.
		/// </summary>
		public static TimeSpan ParseTimeSpan(string strSource)
		{
            int index = 0;
			int day = 0; int hour; int minute; int second; int millisecond = 0;
            bool negative = strSource.Length > 0 && strSource[0] == '-';
            if (negative)
                index++;

            index += ParseNextIntegerNoSign(strSource, index, out hour);
            // A '.' after the first number marks it as days, as in "1.02:03:04".
            if (index < strSource.Length && strSource[index] == '.')
            {
                day = hour;
                index++;
                index += ParseNextIntegerNoSign(strSource, index, out hour);
            }
            // Skips the ':' after the hours by position, so any single character there is
            // accepted.
            index ++;

            index += ParseNextIntegerNoSign(strSource, index, out minute);
            index++;

            index += ParseNextIntegerNoSign(strSource, index, out second);

            if (index < strSource.Length && strSource[index] == '.')
            {
                index++;
                int digits = ParseNextIntegerNoSign(strSource, index, out millisecond);
                index += digits;
                millisecond = ScaleFraction(millisecond, digits);
            }

            // The TimeSpan constructor carries out-of-range parts over, so hour 25 becomes one day
            // and one hour.
            TimeSpan result = new TimeSpan(day, hour, minute, second, millisecond);
            return negative ? result.Negate() : result;
        }

		/// <summary>
		/// Tracing "2008-04-10T06:30:00.123Z": year, month and day are read, with a one-character
		/// skip after each of the first two. Since text remains, the T is skipped and hour, minute
		/// and second are read the same way; .123 then gives 123 ms. A date alone, such as
		/// "2008-04-10", stops after the day and gives midnight.
		/// </summary>
		public static DateTime ParseDateTime(string strSource)
		{
            int index = 0;
            int year; int month; int day;
            int hour = 0; int minute = 0; int second = 0; int millisecond = 0;
            bool utc = false;

            index += ParseNextIntegerNoSign(strSource, index, out year);
            index ++;

            index += ParseNextIntegerNoSign(strSource, index, out month);
            index ++;

            index += ParseNextIntegerNoSign(strSource, index, out day);

            if (index < strSource.Length)
            {
                index++;
                index += ParseNextIntegerNoSign(strSource, index, out hour);
                index ++;

                index += ParseNextIntegerNoSign(strSource, index, out minute);
                index ++;

                index += ParseNextIntegerNoSign(strSource, index, out second);
            }

            if (index < strSource.Length && strSource[index] == '.')
            {
                index++;
                int digits = ParseNextIntegerNoSign(strSource, index, out millisecond);
                index += digits;
                millisecond = ScaleFraction(millisecond, digits);
            }

            // Only the last character decides UTC. The value is then built as UTC and converted to
            // local time, so a Z stamp comes back as a local-kind value; without Z, the result has
            // unspecified kind.
            if (strSource[strSource.Length - 1] == 'Z')
            {
                utc = true;
            }

            if (utc == false)
            {
                return new DateTime(year, month, day, hour, minute, second, millisecond);
            }
            else
            {
                return new DateTime(year, month, day, hour, minute, second, millisecond, DateTimeKind.Utc).ToLocalTime();
            }
		}

		/// <summary>
		/// Scans the date and time part exactly as ParseDateTime does, then reads an optional
		/// offset suffix.
		/// </summary>
		public static DateTimeOffset ParseDateTimeOffset(string strSource)
		{
            int index = 0;
            int year; int month; int day;
            int hour = 0; int minute = 0; int second = 0; int millisecond = 0;
            TimeSpan offset = TimeSpan.Zero;

            index += ParseNextIntegerNoSign(strSource, index, out year);
            index ++;

            index += ParseNextIntegerNoSign(strSource, index, out month);
            index ++;

            index += ParseNextIntegerNoSign(strSource, index, out day);

            if (index < strSource.Length)
            {
                index ++;
                index += ParseNextIntegerNoSign(strSource, index, out hour);
                index ++;

                index += ParseNextIntegerNoSign(strSource, index, out minute);
                index ++;

                index += ParseNextIntegerNoSign(strSource, index, out second);
            }

            if (index < strSource.Length && strSource[index] == '.')
            {
                // there are 7 digits of ticks in our DateTime, need to consume the excess
                index++;
                int digits = ParseNextIntegerNoSign(strSource, index, out millisecond);
                index += digits;

                // Scales the fraction digits to three places: ".1234567" gives 123 and ".5" 500.
                millisecond = ScaleFraction(millisecond, digits);
            }

            // Any character left after the seconds and fraction is taken as the offset sign: for
            // "+05:30" the + is skipped, 05 and 30 give 5:30, and a - in its place would negate
            // it. A trailing Z counts as a positive sign followed by no digits, so it yields a
            // zero offset, the same as having no suffix.
            if (index < strSource.Length)
            {
                bool isNegativeOffset = strSource[index] == '-';
                index++; // +|-

                int offsetHour;
                index += ParseNextInteger(strSource, index, out offsetHour);
                index ++;

                int offsetMinute;
                index += ParseNextIntegerNoSign(strSource, index, out offsetMinute);

                offset = new TimeSpan(offsetHour, offsetMinute, 0);
                if (isNegativeOffset)
                    offset = offset.Negate();
            }

            // The DateTimeOffset constructor throws when the offset lies beyond 14 hours either
            // way or the parts do not form a valid date and time.
            return new DateTimeOffset(year, month, day, hour, minute, second, millisecond, offset);
		}

        // scale a fraction of 'digits' digits to milliseconds
        private static int ScaleFraction(int value, int digits)
        {
            // The digit count, not the value, sets the scale, so leading zeros matter: ".05" is
            // read as 5 with two digits and becomes 50 ms, and ".0005" is read as 5 with four
            // digits and becomes 0.
            for (; digits < 3; digits++)
                value *= 10;
            for (; digits > 3; digits--)
                value /= 10;
            return value;
        }

        // keep only the first 'length' digits of 'source'
        public static int TruncateInteger(int source, int length)
        {
            // The digit count comes from Log10: for 123456 and length 3, Floor(5.09 + 1) - 3 is 3,
            // and 123456 / 10^3 floored gives 123. For a positive source with length digits or
            // fewer, log is not positive and source is returned unchanged.
            int log = (int) Math.Floor(Math.Log10(source) + 1) - length;
            if (log > 0)
                return (int) Math.Floor(source / Math.Pow(10, log));

            return source;
        }

        /// <summary>
        /// Reads exactly count characters from index, a range that must stay inside the string.
        /// Digits accumulate, a minus anywhere sets the sign, a plus clears it, and all other
        /// characters are skipped, so ("a-1x2", 0, 5) gives -12.
        /// </summary>
        public static int ParseInteger(string strSource, int index, int count)
        {
            int intRet = 0;
            bool isNeg = false;

            for (int i = 0; i < count; i++, index ++)
            {
                char c = strSource[index];

                switch (c)
                {
                    case '-': isNeg = true; continue;
                    case '+': isNeg = false; continue;
                    case '0': break;
                    case '1': break;
                    case '2': break;
                    case '3': break;
                    case '4': break;
                    case '5': break;
                    case '6': break;
                    case '7': break;
                    case '8': break;
                    case '9': break;
                    default:
                        continue;
                }

                intRet *= 10;
                intRet += c - 48;
            }

            if (isNeg)
                intRet = -intRet;

            return intRet;
        }

        /// <summary>
        /// Runs the same scan without signs: every non-digit, a minus included, is skipped, so
        /// "1-2" gives 12.
        /// </summary>
        public static int ParseIntegerNoSign(string strSource, int index, int count)
        {
            int intRet = 0;

            for (int i = 0; i < count; i++, index++)
            {
                char c = strSource[index];

                switch (c)
                {
                    case '0': break;
                    case '1': break;
                    case '2': break;
                    case '3': break;
                    case '4': break;
                    case '5': break;
                    case '6': break;
                    case '7': break;
                    case '8': break;
                    case '9': break;
                    default:
                        continue;
                }

                intRet *= 10;
                intRet += c - 48;
            }

            return intRet;
        }

        /// <summary>
        /// Reads a number starting at index and stops at the first character that is neither digit
        /// nor sign. The return value counts digits only, so a sign read at the start is not
        /// included in the length the caller adds to its index.
        /// </summary>
        public static int ParseNextInteger(string strSource, int index, out int result)
        {
            int length = 0;
            bool isNeg = false;

            result = 0;

            for (int i = index; i < strSource.Length; i++)
            {
                char c = strSource[i];

                switch (c)
                {
                    case '-': isNeg = true; break;
                    case '+': isNeg = false; break;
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
                        result += c - 48;
                        length ++;
                        break;
                    default:                        
                        result = isNeg ? (result * -1) : result;
                        return length;
                }
            }
            result = isNeg ? (result * -1) : result;
            return length;
        }

        /// <summary>
        /// Stops at the first non-digit and returns how many digits it read, which callers add to
        /// their index: from 0 in "02:03" it sets result to 2 and returns 2. An index at or past
        /// the end reads nothing and gives 0 for both.
        /// </summary>
        public static int ParseNextIntegerNoSign(string strSource, int index, out int result)
        {
            int length = 0;

            result = 0;

            for (int i = index; i < strSource.Length; i++)
            {
                char c = strSource[i];

                switch (c)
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
                        result += c - 48;
                        length ++;
                        break;
                    default:
                        return length;
                }
            }

            return length;
        }

        /// <summary>
        /// Scans the whole string, skipping non-digits; a sign counts only before the first digit,
        /// so "-12" gives -12 and "1-2" gives 12. Empty text gives 0.
        /// </summary>
        public static long ParseInteger(string strSource)
        {
            long intRet = 0;
            int digits = 0;

            bool isNeg = false;

            foreach (char c in strSource)
            {
                switch (c)
                {
                    case '-': if (digits != 0) continue; isNeg = true; continue;
                    case '+': if (digits != 0) continue; isNeg = false; continue;
                    case '0': break;
                    case '1': break;
                    case '2': break;
                    case '3': break;
                    case '4': break;
                    case '5': break;
                    case '6': break;
                    case '7': break;
                    case '8': break;
                    case '9': break;
                    default:
                        continue;
                }

                intRet *= 10;
                intRet += c - 48;
                digits ++;
            }

            if (isNeg)
                intRet = -intRet;

            return intRet;
        }

        /// <summary>
        /// Takes only digits and skips everything else; empty text gives 0.
        /// </summary>
        public static ulong ParseUnsignedInteger(string strSource)
        {
            ulong intRet = 0;
            int digits = 0;

            foreach (char c in strSource)
            {
                switch (c)
                {
                    case '0': break;
                    case '1': break;
                    case '2': break;
                    case '3': break;
                    case '4': break;
                    case '5': break;
                    case '6': break;
                    case '7': break;
                    case '8': break;
                    case '9': break;
                    default:
                        continue;
                }

                intRet *= 10;
                intRet += (uint) (c - 48);
                digits ++;
            }

            return intRet;
        }

        /// <summary>
        /// Accepts a sign only before the first digit, and any other character returns false, so
        /// "+42" gives 42 but "4 2" fails. Empty text, or a lone sign, returns true with 0. After a
        /// false result, intRet holds the digits read so far, without the sign applied.
        /// </summary>
        public static bool TryParseInteger(string strSource, out long intRet)
        {
            int digits = 0;

            bool isNeg = false;

            intRet = 0;

            foreach (char c in strSource)
            {
                switch (c)
                {
                    case '-': if (digits == 0) isNeg = true; else return false; continue;
                    case '+': if (digits == 0) isNeg = false; else return false; continue;
                    case '0': break;
                    case '1': break;
                    case '2': break;
                    case '3': break;
                    case '4': break;
                    case '5': break;
                    case '6': break;
                    case '7': break;
                    case '8': break;
                    case '9': break;
                    default:
                        return false;
                }

                intRet *= 10;
                intRet += c - 48;
                digits ++;
            }

            if (isNeg)
                intRet = -intRet;

            return true;
        }

        /// <summary>
        /// Accepts digits only, so any sign fails; empty text returns true with 0.
        /// </summary>
        public static bool TryParseUnsignedInteger(string strSource, out ulong intRet)
        {
            int digits = 0;

            intRet = 0;

            foreach (char c in strSource)
            {
                switch (c)
                {
                    case '0': break;
                    case '1': break;
                    case '2': break;
                    case '3': break;
                    case '4': break;
                    case '5': break;
                    case '6': break;
                    case '7': break;
                    case '8': break;
                    case '9': break;
                    default:
                        return false;
                }

                intRet *= 10;
                intRet += (uint)(c - 48);
                digits ++;
            }

            return true;
        }
    }
}
