/*
 * Turns the text of one JSON scalar back into a .NET value, either by the TypeMeta value code of
 * the target or, in the second Parse overload, by a TypeHint alone. It undoes Formatter's output:
 * dates are read from fixed character positions with an optional trailing 'Z', GUIDs are told
 * apart by length, and byte arrays are decoded from Base64. Integer helpers come in lenient forms
 * that skip characters they don't expect and strict Try forms that reject them. Failed float,
 * decimal and enum parses leave null, while malformed Base64 or GUID text throws from the
 * framework call.
 */
using System;
using System.Globalization;
using WelmeLio.Core.Text.Serialisation.Accessor;
using WelmeLio.Core.Text.Serialisation.JSON.Input;

namespace WelmeLio.Core.Text.Serialisation.JSON.Text
{
    /// <summary>
    /// Changes a JSON encoded string into the correct C# object
    /// </summary>
    public static class Parser
    {
        /// <summary>
        /// Parses the string using the object information
        /// </summary>
        public static object Parse(TypeMeta typeMeta, string strSource)
        {
            // The literal text null is checked before the type, so a String target given null also
            // gets null rather than the four-letter string.
            if (strSource == "null")
            {
                return null;
            }

            // With no type information the raw text is returned unchanged.
            if (typeMeta == null)
            {
                return strSource;
            }

            // objRet stays null for value codes with no case and for any TryParse that fails.
            object objRet = null;
            switch (typeMeta.ValueType)
            {
                case ValueCode.Boolean:
                    // Any non-empty text other than "true" in any case gives false, so "yes"
                    // becomes false; empty text leaves null.
                    if (String.IsNullOrEmpty(strSource) == false)
                    {
                        objRet = (String.Compare(strSource, Boolean.TrueString, StringComparison.OrdinalIgnoreCase) == 0);
                    }
                    break;
                case ValueCode.Char:
                    if (String.IsNullOrEmpty(strSource) == false)
                    {
                        // Only the first character is kept; the rest of the text is ignored.
                        objRet = strSource[0];
                    }
                    break;
                case ValueCode.Int8:
                    // Narrower signed types are read as a long by the lenient ParseInteger and
                    // then cast down.
                    objRet = (SByte)(ParseInteger(strSource));
                    break;
                case ValueCode.Int16:
                    objRet = (Int16)(ParseInteger(strSource));
                    break;
                case ValueCode.Int32:
                    objRet = (Int32)(ParseInteger(strSource));
                    break;
                case ValueCode.Int64:
                    objRet = ParseInteger(strSource);
                    break;
                case ValueCode.UInt8:
                    objRet = (Byte)(ParseUnsignedInteger(strSource));
                    break;
                case ValueCode.UInt16:
                    objRet = (UInt16)(ParseUnsignedInteger(strSource));
                    break;
                case ValueCode.UInt32:
                    objRet = (UInt32)(ParseUnsignedInteger(strSource));
                    break;
                case ValueCode.UInt64:
                    objRet = ParseUnsignedInteger(strSource);
                    break;
                case ValueCode.Single:
                    float nFloatRet;
                    // NumberStyles.Float accepts surrounding whitespace, a leading sign, a decimal
                    // point and an exponent, but no thousands separators.
                    if (Single.TryParse(strSource, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out nFloatRet))
                    {
                        objRet = nFloatRet;
                    }
                    break;
                case ValueCode.Double:
                    double nDoubleRet;
                    if (Double.TryParse(strSource, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out nDoubleRet))
                    {
                        objRet = nDoubleRet;
                    }
                    break;
                case ValueCode.Decimal:
                    decimal nDecRet;
                    if (Decimal.TryParse(strSource, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out nDecRet))
                    {
                        objRet = nDecRet;
                    }
                    break;

                case ValueCode.DateTime:
                    objRet = ParseDateTime(strSource);
                    break;
                case ValueCode.String:
                    objRet = strSource;
                    break;
                case ValueCode.Enum:
                    try
                    {
                        // typeMeta.Return supplies the enum type; Enum.Parse ignoring case accepts
                        // names, comma-separated flag names and numeric text, which covers both
                        // forms WriteEnum writes.
                        objRet = ParseEnum(typeMeta.Return, strSource);
                    }
                    catch
                    {
                    }
                    break;
                case ValueCode.Guid:
                    objRet = ParseGuid(strSource);
                    break;
                case ValueCode.ByteArray:
                    // Convert.FromBase64String throws FormatException on invalid text, and nothing
                    // here catches it.
                    objRet = Convert.FromBase64String(strSource);
                    break;
                case ValueCode.Unknown:
                    objRet = strSource;
                    break;
            }
            return objRet;
        }

        public static object Parse(TypeHint typeHint, string strSource)
        {
            if (strSource == "null")
            {
                return null;
            }

            // Empty text gives null here, unlike the TypeMeta overload, where a String target gets
            // the empty string back.
            if (String.IsNullOrEmpty(strSource))
            {
                return null;
            }

            switch (typeHint)
            {
                case TypeHint.Number:
                    // we can assume this can only be an integer at this stage
                    return ParseInteger(strSource);
                case TypeHint.Fraction:
                    decimal nDeciRet;
                    // Fraction text becomes a decimal; if TryParse fails it falls through and the
                    // original text is returned.
                    if (Decimal.TryParse(strSource, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out nDeciRet))
                    {
                        return nDeciRet;
                    }
                    break;
                case TypeHint.Text:
                    if (String.Compare(strSource, "true", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;
                    }

                    // Only "false", ignoring case, gives false; any other Text hint keeps its
                    // text.
                    if (String.Compare(strSource, "false", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return false;
                    }
                    break;
            }

            // Hints with no case, and Fraction or Text values that didn't convert, come back as
            // the original text.
            return strSource;
        }


        /// <summary>
        /// Returns null on any failure, such as an unknown name or a type that is not an enum.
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

        public static Guid ParseGuid(string strSource)
        {
            // Text GUIDs are 32 or more characters, while the Base64 of 16 bytes is 24, so
            // anything over 30 goes to the text constructor; new Guid(byte[]) throws unless the
            // decoded array is exactly 16 bytes.
            if (strSource.Length > 30)
            {
                return new Guid(strSource);
            }

            return new Guid(Convert.FromBase64String(strSource));
        }

        public static DateTime ParseDateTime(string strSource)
        {
            bool bIsUTC = false;

            // The fixed offsets expect Formatter's layout with the quotes already removed, so
            // index 0 is the first digit of the year; the separators at 4, 7, 10, 13 and 16 are
            // never checked.
            int nYear = ParseIntegerNoSign(strSource, 0, 4);
            int nMonth = ParseIntegerNoSign(strSource, 5, 2);
            int nDay = ParseIntegerNoSign(strSource, 8, 2);

            int nHour = 0;
            int nMin = 0;
            int nSec = 0;

            // A length over 18 means at least 19 characters, enough to reach the seconds at 17–18;
            // a 10-character date-only string gets midnight.
            if (strSource.Length > 18)
            {
                nHour = ParseIntegerNoSign(strSource, 11, 2);
                nMin = ParseIntegerNoSign(strSource, 14, 2);
                nSec = ParseIntegerNoSign(strSource, 17, 2);
            }

            int nMillisecond = 0;
            // we cant assume milliseconds - but we can try to work out if we have any there then
            if (strSource.Length > 21)
            {
                // A '.' at index 19 marks the three millisecond digits at 20–22, so ".250" gives
                // 250.
                if (strSource[19] == '.')
                {
                    nMillisecond = ParseInteger(strSource, 20, 3);
                }
            }

            // A trailing 'Z' marks UTC; that value is converted to local time, while text without
            // it gives a DateTime of Unspecified kind.
            if (strSource[strSource.Length - 1] == 'Z')
            {
                bIsUTC = true;
            }

            if (!bIsUTC)
            {
                // The DateTime constructor throws ArgumentOutOfRangeException for fields out of
                // range, such as month 13.
                return new DateTime(nYear, nMonth, nDay, nHour, nMin, nSec, nMillisecond);
            }

            var dt = new DateTime(nYear, nMonth, nDay, nHour, nMin, nSec, nMillisecond, DateTimeKind.Utc);
            return dt.ToLocalTime();
        }

        /// <summary>
        /// Reads exactly count characters from index on, so the caller must keep index + count
        /// within the string; a sign anywhere in the window applies, the last one winning, and
        /// other non-digits are skipped, so "-05" gives -5.
        /// </summary>
        public static int ParseInteger(string strSource, int index, int count)
        {
            var nRet = 0;

            var bIsNeg = false;

            for (var nCounter = 0; nCounter < count; nCounter++, index++)
            {
                switch (strSource[index])
                {
                    case '-':
                        bIsNeg = true;
                        continue;
                    case '+':
                        bIsNeg = false;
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
                        break;
                    default:
                        continue;
                }
                nRet *= 10;
                nRet += strSource[index] - '0';
            }

            if (bIsNeg)
            {
                nRet = -nRet;
            }

            return nRet;
        }

        /// <summary>
        /// Like the windowed ParseInteger but without sign handling: a '-' is skipped like any
        /// non-digit, so "-5" reads as 5.
        /// </summary>
        public static int ParseIntegerNoSign(string strSource, int index, int count)
        {
            var nRet = 0;

            for (var nCounter = 0; nCounter < count; nCounter++, index++)
            {
                switch (strSource[index])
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
                        break;
                    default:
                        continue;
                }
                nRet *= 10;
                nRet += strSource[index] - '0';
            }

            return nRet;
        }

        /// <summary>
        /// Reads the whole string leniently: a sign only counts before the first digit, with the
        /// last leading sign winning, and any other character is skipped, so "+-7" gives -7 and
        /// "1,234" gives 1234.
        /// </summary>
        public static long ParseInteger(string strSource)
        {
            long nRet = 0;
            var nChars = 0;
            bool bIsNeg = false;

            foreach (char c in strSource)
            {
                switch (c)
                {
                    case '-':
                        if (nChars != 0)
                        {
                            continue;
                        }
                        bIsNeg = true;
                        continue;
                    case '+':
                        if (nChars != 0)
                        {
                            continue;
                        }
                        bIsNeg = false;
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
                        break;
                    default:
                        continue;
                }
                nRet *= 10;
                nRet += (c - '0');
                nChars++;
            }

            if (bIsNeg)
            {
                nRet = -nRet;
            }

            return nRet;
        }

        /// <summary>
        /// Every non-digit, a '-' included, is skipped, so "-3" gives 3.
        /// </summary>
        public static ulong ParseUnsignedInteger(string strSource)
        {
            ulong nRet = 0;
            var nChars = 0;

            foreach (char c in strSource)
            {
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
                        break;
                    default:
                        continue;
                }
                nRet *= 10;
                nRet += (uint)(c - '0');
                nChars++;
            }

            return nRet;
        }

        /// <summary>
        /// Strict form: digits and signs before the first digit are allowed, and anything else
        /// returns false with intRet holding only the digits read so far, so "12a" fails with 12;
        /// an empty string returns true with 0.
        /// </summary>
        public static bool TryParseInteger(string strSource, out long intRet)
        {
            int nChars = 0;
            bool bIsNeg = false;
            intRet = 0;

            foreach (char c in strSource)
            {
                switch (c)
                {
                    case '-':
                        if (nChars == 0)
                        {
                            bIsNeg = true;
                        }
                        else
                        {
                            return false;
                        }
                        break;
                    case '+':
                        if (nChars == 0)
                        {
                            bIsNeg = false;
                        }
                        else
                        {
                            return false;
                        }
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
                        intRet += (c - '0');
                        nChars++;
                        break;
                    default:
                        return false;
                }
            }

            if (bIsNeg)
            {
                intRet = -intRet;
            }
            return true;
        }

        /// <summary>
        /// Strict unsigned form: any character that is not a digit, a sign included, returns false
        /// at once; an empty string returns true with 0.
        /// </summary>
        public static bool TryParseUnsignedInteger(string strSource, out ulong intRet)
        {
            var nChars = 0;
            intRet = 0;

            foreach (char c in strSource)
            {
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
                        intRet *= 10;
                        intRet += (uint)(c - '0');
                        nChars++;
                        break;
                    default:
                        return false;
                }
            }

            return true;
        }
    }
}
