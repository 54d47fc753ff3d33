/*
 * Turns primitive .NET values into JSON text on a TextWriter. Write picks a routine from the value
 * code in TypeMeta, and OutputOptions flags steer the form: enum names or numbers, text or base64
 * GUIDs, UTC conversion, milliseconds and escaping of non-ASCII characters. Numbers and date parts
 * use the invariant culture, so the output does not depend on the thread's culture, and the date,
 * time and GUID forms are the ones ParserHelper reads back. EncodeJSONString gives escaped text
 * without quotes.
 */
using System;
using System.IO;
using System.Text;
using WelmeLio.Core.Text.Serialisation.Accessor;
using WelmeLio.Core.Text.Serialisation.JSON.Output;
using System.Globalization;

namespace WelmeLio.Core.Text.Serialisation.JSON.Helper
{
    public static class FormatterHelper
    {
        /// <summary>
        /// Null and DBNull both become the literal null before the value code is looked at; a value
        /// code with no case here writes nothing at all.
        /// </summary>
        public static void Write(TextWriter textWriter, TypeMeta typeMeta, object objSource, OutputOptions options)
        {
            if (objSource == null || objSource is DBNull)
            {
                textWriter.Write("null");
                return;
            }

            switch (typeMeta.ValueType)
            {
                case ValueCode.Boolean:
                    textWriter.Write((bool) objSource ? "true" : "false");
                    break;

                case ValueCode.Char:
                    WriteChar(textWriter, (char) objSource, options);
                    break;

                case ValueCode.Int8:
                case ValueCode.UInt8:
                case ValueCode.Int16:
                case ValueCode.UInt16:
                case ValueCode.Int32:
                case ValueCode.UInt32:
                case ValueCode.Int64:
                case ValueCode.UInt64:
                    // Integers use the invariant culture, like the float and decimal cases below.
                    textWriter.Write(((IFormattable) objSource).ToString(null, CultureInfo.InvariantCulture));
                    break;

                case ValueCode.Single:
                    // The "R" round-trip format gives text that parses back to the same float; for
                    // example, 0.1f is written as 0.1.
                    textWriter.Write(((float) objSource).ToString("R", CultureInfo.InvariantCulture));
                    break;

                case ValueCode.Double:
                    textWriter.Write(((double) objSource).ToString("R", CultureInfo.InvariantCulture));
                    break;

                case ValueCode.Decimal:
                    // Decimal keeps its trailing zeros, so 1.50m is written as 1.50.
                    textWriter.Write(((decimal) objSource).ToString(CultureInfo.InvariantCulture));
                    break;

                case ValueCode.TimeSpan:
                    WriteTimeSpan(textWriter, (TimeSpan)objSource, options);
                    break;

                case ValueCode.DateTime:
                    WriteDateTime(textWriter, (DateTime) objSource, options);
                    break;

                case ValueCode.DateTimeOffset:
                    WriteDateTimeOffset(textWriter, (DateTimeOffset) objSource, options);
                    break;

                case ValueCode.String:
                    WriteString(textWriter, objSource as string, options);
                    break;

                case ValueCode.Enum:
                    WriteEnum(textWriter, typeMeta, (Enum) objSource, options);
                    break;

                case ValueCode.Guid:
                    WriteGuid(textWriter, (Guid) objSource, options);
                    break;

                case ValueCode.ByteArray:
                    WriteBytes(textWriter, objSource as byte[]);
                    break;
            }
        }


        public static void WriteGuid(TextWriter textWriter, Guid g, OutputOptions options)
        {
            // The fast form writes the 16 raw bytes as quoted base64, 24 characters; ParseGuid
            // tells it from the text form by length alone.
            if (options.UseFastGuid)
            {
                WriteBytes(textWriter, g.ToByteArray());
            }
            else
            {
                textWriter.Write("\"" + g.ToString() + "\"");
            }
        }

        /// <summary>
        /// Flags enums always go out as numbers through Convert.ToInt32, so a combination of values
        /// 1 and 2 is written as 3. Other enums go out as their quoted name unless UseValuesOfEnums
        /// is set. A value with no defined name comes out of Enum.ToString as its number, which is
        /// then written as a quoted string.
        /// </summary>
        public static void WriteEnum(TextWriter textWriter, TypeMeta typeMeta, Enum e, OutputOptions options)
        {
            if (options.UseValuesOfEnums || typeMeta.IsEnumFlags)
            {
                textWriter.Write(Convert.ToInt32(e));
            }
            else
            {
                WriteString(textWriter, e.ToString(), options);
            }
        }

        /// <summary>
        /// Written as [-][d.]hh:mm:ss, with days only when nonzero: 1.02:03:04 stays "1.02:03:04".
        /// </summary>
        public static void WriteTimeSpan(TextWriter textWriter, TimeSpan timeSpan, OutputOptions options)
        {
            textWriter.Write('"');

            // The sign is written once here and every component below passes through Math.Abs,
            // because TimeSpan gives each component the sign of the whole: for -1.02:03:04, Days
            // is -1 and Hours is -2, and the output is "-1.02:03:04".
            if (timeSpan < TimeSpan.Zero)
                textWriter.Write('-');
            if (timeSpan.Days != 0)
            {
                textWriter.Write(Math.Abs(timeSpan.Days).ToString(NumberFormatInfo.InvariantInfo));
                textWriter.Write('.');
            }

            textWriter.Write(Math.Abs(timeSpan.Hours).ToString("00", NumberFormatInfo.InvariantInfo));
            textWriter.Write(':');

            textWriter.Write(Math.Abs(timeSpan.Minutes).ToString("00", NumberFormatInfo.InvariantInfo));
            textWriter.Write(':');

            textWriter.Write(Math.Abs(timeSpan.Seconds).ToString("00", NumberFormatInfo.InvariantInfo));

            // Milliseconds appear only when the option is on and they are nonzero, always as three
            // digits: 5 ms becomes ".005", which ParseTimeSpan scales back to 5.
            if (options.DateTimeMilliseconds)
            {
                if (timeSpan.Milliseconds != 0)
                {
                    textWriter.Write('.');
                    textWriter.Write(Math.Abs(timeSpan.Milliseconds).ToString("000", NumberFormatInfo.InvariantInfo));
                }
            }

            textWriter.Write('"');
        }

        public static void WriteDateTime(TextWriter textWriter, DateTime dateTime, OutputOptions options)
       {
            DateTime dt = dateTime;
            // ToUniversalTime treats a DateTime of unspecified kind as local time, so only values
            // already of Utc kind pass through unchanged.
            if (options.UseUTCDateTime)
            {
                dt = dateTime.ToUniversalTime();
            }

            // The year is padded to four digits, so year 5 is written as 0005, and every part
            // below uses invariant digits.
            textWriter.Write('"');

            // DateTime is always in ISO format, using "s", e.g. 2008-04-10T06:30:00 
            // See http://msdn.microsoft.com/library/en-us/cpref/html/frlrfSystemGlobalizationDateTimeFormatInfoClassTopic.asp

            textWriter.Write(dt.Year.ToString("0000", NumberFormatInfo.InvariantInfo));
            textWriter.Write('-');

            textWriter.Write(dt.Month.ToString("00", NumberFormatInfo.InvariantInfo));
            textWriter.Write('-');

            textWriter.Write(dt.Day.ToString("00", NumberFormatInfo.InvariantInfo));
            textWriter.Write('T');

            textWriter.Write(dt.Hour.ToString("00", NumberFormatInfo.InvariantInfo));
            textWriter.Write(':');

            textWriter.Write(dt.Minute.ToString("00", NumberFormatInfo.InvariantInfo));
            textWriter.Write(':');

            textWriter.Write(dt.Second.ToString("00", NumberFormatInfo.InvariantInfo));

            // The fraction is left out when the option is off or the value falls on a whole
            // second; with the option on, 06:30:00 plus 120 ms becomes "06:30:00.120".
            if (options.DateTimeMilliseconds)
            {
                if (dt.Millisecond != 0)
                {
                    textWriter.Write('.');
                    textWriter.Write(dt.Millisecond.ToString("000", NumberFormatInfo.InvariantInfo));
                }
            }

            // Without UseUTCDateTime no zone marker is written at all; with it, a trailing Z makes
            // ParseDateTime read the value as UTC and convert it to local time.
            if (options.UseUTCDateTime)
                textWriter.Write('Z');

            textWriter.Write('"');
        }

        public static void WriteDateTimeOffset(TextWriter textWriter, DateTimeOffset dateTime, OutputOptions options)
        {
            DateTimeOffset dt = dateTime;
            // After ToUniversalTime the offset is zero, so with this option no offset suffix is
            // written below; unlike WriteDateTime, no Z is added either.
            if (options.UseUTCDateTime)
            {
                dt = dateTime.ToUniversalTime();
            }

            textWriter.Write('"');

            // DateTimeOffset is always in ISO format, using "s", e.g. 2008-04-10T06:30:00 
            // See http://msdn.microsoft.com/library/en-us/cpref/html/frlrfSystemGlobalizationDateTimeFormatInfoClassTopic.asp

            textWriter.Write(dt.Year.ToString("0000", NumberFormatInfo.InvariantInfo));
            textWriter.Write('-');

            textWriter.Write(dt.Month.ToString("00", NumberFormatInfo.InvariantInfo));
            textWriter.Write('-');

            textWriter.Write(dt.Day.ToString("00", NumberFormatInfo.InvariantInfo));
            textWriter.Write('T');

            textWriter.Write(dt.Hour.ToString("00", NumberFormatInfo.InvariantInfo));
            textWriter.Write(':');

            textWriter.Write(dt.Minute.ToString("00", NumberFormatInfo.InvariantInfo));
            textWriter.Write(':');

            textWriter.Write(dt.Second.ToString("00", NumberFormatInfo.InvariantInfo));

            if (options.DateTimeMilliseconds)
            {
                if (dt.Millisecond != 0)
                {
                    textWriter.Write('.');
                    textWriter.Write(dt.Millisecond.ToString("000", NumberFormatInfo.InvariantInfo));
                }
            }

            // Offset is written whenever it is nonzero, with a single leading sign.
            if (dt.Offset != TimeSpan.Zero)
            {
                // Offset.Hours and Offset.Minutes are both negative for a negative offset, hence
                // Math.Abs after the sign: an offset of -5:30 becomes "-05:30".
                // ParseDateTimeOffset treats a missing suffix as a zero offset.
                textWriter.Write(dt.Offset < TimeSpan.Zero ? '-' : '+');
                textWriter.Write(Math.Abs(dt.Offset.Hours).ToString("00", NumberFormatInfo.InvariantInfo));
                textWriter.Write(':');
                textWriter.Write(Math.Abs(dt.Offset.Minutes).ToString("00", NumberFormatInfo.InvariantInfo));
            }

            textWriter.Write('"');
        }

        /// <summary>
        /// Escapes one char as a quoted JSON string, using the same rules WriteString applies to
        /// each of its chars.
        /// </summary>
        public static void WriteChar(TextWriter textWriter, Char cEncode, OutputOptions options)
        {
            textWriter.Write('"');

            switch (cEncode)
            {
                case '\t': textWriter.Write("\\t"); break;
                case '\r': textWriter.Write("\\r"); break;
                case '\n': textWriter.Write("\\n"); break;
                case '"':
                case '/':
                case '\\': textWriter.Write('\\'); textWriter.Write(cEncode); break;
                default:
                    {
                        // Default, turn into a \uXXXX sequence

                        if (cEncode < 32 || options.UseEscapedUnicode)
                        {
                            if (cEncode >= 32 && cEncode <= 128)
                            {
                                textWriter.Write(cEncode);
                            }
                            else
                            {
                                textWriter.Write("\\u");
                                textWriter.Write(((int)cEncode).ToString("X4", NumberFormatInfo.InvariantInfo));
                            }
                        }
                        else
                        {
                            textWriter.Write(cEncode);
                        }

                        break;
                    }
            }

            textWriter.Write('"');
        }

        public static void WriteString(TextWriter textWriter, string strEncode, OutputOptions options)
        {
            // strEncode must not be null, since its Length is read before anything is written.
            int len = strEncode.Length;

            textWriter.Write('"');

            for (int i = 0; i < len; i++)
            {
                char c = strEncode[i];

                // Tab, CR and LF get their short escapes; quote, slash and backslash get a
                // backslash prefix, so a/b is written as a\/b. All other chars follow the same
                // rule as in WriteChar.
                switch (c)
                {
                    case '\t': textWriter.Write("\\t"); break;
                    case '\r': textWriter.Write("\\r"); break;
                    case '\n': textWriter.Write("\\n"); break;
                    case '"':
                    case '/':
                    case '\\': textWriter.Write('\\'); textWriter.Write(c); break;
                    default:
                        {
                            // Default, turn into a \uXXXX sequence

                            if (c < 32 || options.UseEscapedUnicode)
                            {
                                if (c >= 32 && c <= 128)
                                {
                                    textWriter.Write(c);
                                }
                                else
                                {
                                    textWriter.Write("\\u");
                                    textWriter.Write(((int)c).ToString("X4", NumberFormatInfo.InvariantInfo));
                                }
                            }
                            else
                            {
                                textWriter.Write(c);
                            }

                            break;
                        }
                }
            }

            textWriter.Write('"');
        }

        /// <summary>
        /// A null array writes nothing, not even the null literal. Base64FormattingOptions.None
        /// keeps the text on one line; 16 bytes give 24 characters.
        /// </summary>
        public static void WriteBytes(TextWriter textWriter, byte[] abOutput)
        {
            if (abOutput != null)
            {
                textWriter.Write('"');
                textWriter.Write(Convert.ToBase64String(abOutput, 0, abOutput.Length, Base64FormattingOptions.None));
                textWriter.Write('"');
            }
        }

        /// <summary>
        /// Writes source multiplier times in a row; a count of zero or less writes nothing.
        /// </summary>
        public static void WriteMultiple(TextWriter textWriter, string source, int multiplier)
        {
            for (int i = 0; i < multiplier; i++)
                textWriter.Write(source);
        }

        public static string EncodeJSONString(string strSource)
        {
            if (string.IsNullOrEmpty(strSource))
                return string.Empty;

            StringBuilder results = new StringBuilder();

            foreach (char c in strSource)
            {
                switch (c)
                {
                    case '\t': results.Append("\\t"); break;
                    case '\r': results.Append("\\r"); break;
                    case '\n': results.Append("\\n"); break;
                    case '"':
                    case '/':
                    case '\\': results.Append('\\'); results.Append(c); break;

                    default:
                        if (c < 32)
                        {
                            results.Append("\\u");
                            results.Append(((int)c).ToString("X4", NumberFormatInfo.InvariantInfo));
                            break;
                        }
                        results.Append(c);
                        break;
                }
            }

            return results.ToString();
        }

    }
}
