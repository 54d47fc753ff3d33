using System;
using System.Globalization;
using System.IO;
using System.Text;

using WelmeLio.Core.Text.SerialObject.Accessor;
using WelmeLio.Core.Text.SerialObject.Shared.Output;
using ValueCode = WelmeLio.Core.Text.Serialisation.Accessor.ValueCode;

namespace WelmeLio.Core.Text.SerialObject.SerialJSON.Helper
{
    public static class FormatterHelper
    {
        /// <summary>
        /// Null and DBNull become the bare literal null before typeMeta is consulted, and any
        /// ValueType with no case below writes nothing at all.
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
                    textWriter.Write((Boolean)objSource ? "true" : "false");
                    break;

                case ValueCode.Char:
                    WriteChar(textWriter, (Char)objSource, options);
                    break;

                // All eight integer widths share one path through IFormattable, so a boxed value
                // of any of them is formatted without a typed cast.
                case ValueCode.Int8:
                case ValueCode.UInt8:
                case ValueCode.Int16:
                case ValueCode.UInt16:
                case ValueCode.Int32:
                case ValueCode.UInt32:
                case ValueCode.Int64:
                case ValueCode.UInt64:
                    // Integers use the invariant culture, like the formatting used elsewhere.
                    textWriter.Write(((IFormattable)objSource).ToString(null, CultureInfo.InvariantCulture));
                    break;

                // Format R round-trips, so reading the text back as the same floating type yields
                // the same value.
                case ValueCode.Single:
                    textWriter.Write(((Single)objSource).ToString("R", CultureInfo.InvariantCulture));
                    break;

                case ValueCode.Double:
                    textWriter.Write(((Double)objSource).ToString("R", CultureInfo.InvariantCulture));
                    break;

                // Decimal keeps its scale, so 1.50m is written as 1.50 and not as 1.5.
                case ValueCode.Decimal:
                    textWriter.Write(((Decimal)objSource).ToString(CultureInfo.InvariantCulture));
                    break;

                case ValueCode.TimeSpan:
                    WriteTimeSpan(textWriter, (TimeSpan)objSource, options);
                    break;

                case ValueCode.DateTime:
                    WriteDateTime(textWriter, (DateTime)objSource, options);
                    break;

                case ValueCode.DateTimeOffset:
                    WriteDateTimeOffset(textWriter, (DateTimeOffset)objSource, options);
                    break;

                case ValueCode.String:
                    WriteString(textWriter, objSource as string, options);
                    break;

                case ValueCode.Enum:
                    WriteEnum(textWriter, typeMeta, (Enum)objSource, options);
                    break;

                case ValueCode.Guid:
                    WriteGuid(textWriter, (Guid)objSource, options);
                    break;

                case ValueCode.ByteArray:
                    WriteBytes(textWriter, objSource as byte[]);
                    break;
            }
        }


        /// <summary>
        /// Returns plain text for a value rather than a JSON token. Null and DBNull give null
        /// instead of the literal "null", and each case below decides whether JSON quoting
        /// survives.
        /// </summary>
        public static string FormatText(TypeMeta typeMeta, object objSource, OutputOptions options)
        {
            if (objSource == null || objSource is DBNull)
                return null;

            // Without metadata the object's own ToString is used, so neither quoting nor invariant
            // formatting applies.
            if (typeMeta == null)
                return objSource.ToString();

            switch (typeMeta.ValueType)
            {
                // Char and String come back raw, with no quotes and no escaping, unlike the output
                // of WriteChar and WriteString.
                case ValueCode.Char:
                    return objSource.ToString();

                case ValueCode.String:
                    // An object tagged String that is not a string yields an empty string here.
                    return objSource as string ?? String.Empty;

                // Time values reuse the JSON writers and lose only the outer quotes: a TimeSpan of
                // 90 minutes gives 01:30:00 instead of "01:30:00".
                case ValueCode.TimeSpan:
                    return StripQuotes(Capture(writer => WriteTimeSpan(writer, (TimeSpan)objSource, options)));

                case ValueCode.DateTime:
                    return StripQuotes(Capture(writer => WriteDateTime(writer, (DateTime)objSource, options)));

                case ValueCode.DateTimeOffset:
                    return StripQuotes(Capture(writer => WriteDateTimeOffset(writer, (DateTimeOffset)objSource, options)));
            }

            // All other types keep their JSON form with quotes included: a named enum comes back
            // as "Red" with its quote marks, and so does a Guid, while numbers and booleans are
            // bare.
            return Capture(writer => Write(writer, typeMeta, objSource, options));
        }


        /// <summary>
        /// Base64 of 16 bytes is 24 chars with padding, against 36 for the hyphenated Guid.ToString
        /// form, and both forms are quoted.
        /// </summary>
        public static void WriteGuid(TextWriter textWriter, Guid g, OutputOptions options)
        {
            // The fast path writes Base64 of the 16 Guid bytes as a quoted string.
            if (options.UseFastGuid)
                WriteBytes(textWriter, g.ToByteArray());
            else
                textWriter.Write("\"" + (g).ToString() + "\"");
        }


        public static void WriteEnum(TextWriter textWriter, TypeMeta typeMeta, Enum e, OutputOptions options)
        {
            // Flags enums are written as numbers whatever UseValuesOfEnums says: members valued 1
            // and 2 combined write 3. Names go through WriteString, so they are quoted and escaped
            // like any string.
            if (options.UseValuesOfEnums || typeMeta.IsEnumFlags)
                textWriter.Write(Convert.ToInt32(e));
            else
                WriteString(textWriter, e.ToString(), options);
        }


        /// <summary>
        /// Written as [-][d.]hh:mm:ss, with days only when nonzero: 1.02:03:04 stays "1.02:03:04".
        /// </summary>
        public static void WriteTimeSpan(TextWriter textWriter, TimeSpan timeSpan, OutputOptions options)
        {
            textWriter.Write('"');
            // Every TimeSpan component carries the sign, so the sign is written once here and each
            // field is printed through Math.Abs. For example, -1.02:03:04 has Days -1 and Hours -2
            // and prints as "-1.02:03:04".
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

            // Milliseconds appear only when enabled and nonzero, always as three digits, so 5 ms
            // prints .005. Ticks below one millisecond are never written.
            if (options.DateTimeMilliseconds && timeSpan.Milliseconds != 0)
            {
                textWriter.Write('.');
                textWriter.Write(Math.Abs(timeSpan.Milliseconds).ToString("000", NumberFormatInfo.InvariantInfo));
            }
            textWriter.Write('"');
        }


        public static void WriteDateTime(TextWriter textWriter, DateTime dateTime, OutputOptions options)
        {
            DateTime dtWriteOut = dateTime;

            // ToUniversalTime treats an Unspecified kind as local time and leaves a Utc kind
            // unchanged.
            if (options.UseUTCDateTime)
                dtWriteOut = dateTime.ToUniversalTime();

            textWriter.Write('"');
            // Fixed-width invariant digits give the sortable yyyy-MM-ddTHH:mm:ss shape whatever
            // the thread culture is.
            textWriter.Write(dtWriteOut.Year.ToString("0000", NumberFormatInfo.InvariantInfo));
            textWriter.Write('-');
            textWriter.Write(dtWriteOut.Month.ToString("00", NumberFormatInfo.InvariantInfo));
            textWriter.Write('-');
            textWriter.Write(dtWriteOut.Day.ToString("00", NumberFormatInfo.InvariantInfo));
            textWriter.Write('T');
            textWriter.Write(dtWriteOut.Hour.ToString("00", NumberFormatInfo.InvariantInfo));
            textWriter.Write(':');
            textWriter.Write(dtWriteOut.Minute.ToString("00", NumberFormatInfo.InvariantInfo));
            textWriter.Write(':');
            textWriter.Write(dtWriteOut.Second.ToString("00", NumberFormatInfo.InvariantInfo));

            if (options.DateTimeMilliseconds && dtWriteOut.Millisecond != 0)
            {
                textWriter.Write('.');
                textWriter.Write(dtWriteOut.Millisecond.ToString("000", NumberFormatInfo.InvariantInfo));
            }

            // Z is added only in UTC mode; otherwise no zone marker follows the time, whatever the
            // DateTime's Kind.
            if (options.UseUTCDateTime)
                textWriter.Write('Z');

            textWriter.Write('"');
        }


        public static void WriteDateTimeOffset(TextWriter textWriter, DateTimeOffset dateTime, OutputOptions options)
        {
            DateTimeOffset dtWriteOut = dateTime;

            // After conversion the offset is zero, so the offset block below is skipped and,
            // unlike WriteDateTime, no Z is added.
            if (options.UseUTCDateTime)
                dtWriteOut = dateTime.ToUniversalTime();

            textWriter.Write('"');
            textWriter.Write(dtWriteOut.Year.ToString("0000", NumberFormatInfo.InvariantInfo));
            textWriter.Write('-');
            textWriter.Write(dtWriteOut.Month.ToString("00", NumberFormatInfo.InvariantInfo));
            textWriter.Write('-');
            textWriter.Write(dtWriteOut.Day.ToString("00", NumberFormatInfo.InvariantInfo));
            textWriter.Write('T');
            textWriter.Write(dtWriteOut.Hour.ToString("00", NumberFormatInfo.InvariantInfo));
            textWriter.Write(':');
            textWriter.Write(dtWriteOut.Minute.ToString("00", NumberFormatInfo.InvariantInfo));
            textWriter.Write(':');
            textWriter.Write(dtWriteOut.Second.ToString("00", NumberFormatInfo.InvariantInfo));

            if (options.DateTimeMilliseconds && dtWriteOut.Millisecond != 0)
            {
                textWriter.Write('.');
                textWriter.Write(dtWriteOut.Millisecond.ToString("000", NumberFormatInfo.InvariantInfo));
            }

            // Offset is written whenever it is nonzero, with a single leading sign.
            if (dtWriteOut.Offset != TimeSpan.Zero)
            {
                // An offset of -05:30 has Hours -5 and Minutes -30, so the sign comes from the
                // whole offset and both parts go through Math.Abs, giving -05:30.
                textWriter.Write(dtWriteOut.Offset < TimeSpan.Zero ? '-' : '+');
                textWriter.Write(Math.Abs(dtWriteOut.Offset.Hours).ToString("00", NumberFormatInfo.InvariantInfo));
                textWriter.Write(':');
                textWriter.Write(Math.Abs(dtWriteOut.Offset.Minutes).ToString("00", NumberFormatInfo.InvariantInfo));

            }

            textWriter.Write('"');
        }


        /// <summary>
        /// Applies WriteString's escaping rules to a single char and always produces a quoted
        /// one-char JSON string.
        /// </summary>
        public static void WriteChar(TextWriter textWriter, char cEncode, OutputOptions options)
        {
            textWriter.Write('"');

            switch (cEncode)
            {
                // Special chars for escaping
                // --------------------------
                case '\t':
                    textWriter.Write(@"\t");
                    break;
                case '\r':
                    textWriter.Write(@"\r");
                    break;
                case '\n':
                    textWriter.Write(@"\n");
                    break;

                // Quote and backslash must be escaped in JSON; slash is escaped too, giving \/,
                // which JSON readers decode back to /.
                case '"':
                case '/':
                case '\\':
                    textWriter.Write('\\');
                    textWriter.Write(cEncode);
                    break;

                default:
                    if (cEncode < ' ' || options.UseEscapedUnicode)
                    {
                        if (cEncode < ' ' || cEncode > 128)
                        {
                            textWriter.Write("\\u");
                            textWriter.Write(((int)cEncode).ToString("X4", NumberFormatInfo.InvariantInfo));
                            break;
                        }
                    }

                    textWriter.Write(cEncode);
                    break;
            }

            textWriter.Write('"');
        }


        public static void WriteString(TextWriter textWriter, string strEncode, OutputOptions options)
        {
            int iLength = strEncode.Length;

            textWriter.Write('"');

            for (int iLoop = 0; iLoop < iLength; iLoop++)
            {
                char cVal = strEncode[iLoop];

                switch (cVal)
                {
                    // Special chars for escaping
                    // --------------------------
                    case '\t':
                        textWriter.Write(@"\t");
                        continue;
                    case '\r':
                        textWriter.Write(@"\r");
                        continue;
                    case '\n':
                        textWriter.Write(@"\n");
                        continue;

                    case '"':
                    case '/':
                    case '\\':
                        textWriter.Write('\\');
                        textWriter.Write(cVal);
                        continue;
                }

                if (cVal < ' ' || options.UseEscapedUnicode)
                {
                    if (cVal < ' ' || cVal > 128)
                    {
                        textWriter.Write("\\u");
                        textWriter.Write(((int)cVal).ToString("X4", NumberFormatInfo.InvariantInfo));
                        continue;
                    }
                }

                textWriter.Write(cVal);
            }

            textWriter.Write('"');
        }


        /// <summary>
        /// Bytes go out as one quoted Base64 string, so {1,2,3} writes "AQID". A null array writes
        /// nothing, not even null.
        /// </summary>
        public static void WriteBytes(TextWriter textWriter, byte[] abOutput)
        {
            if (abOutput != null)
            {
                textWriter.Write('"');
                textWriter.Write(Convert.ToBase64String(abOutput, 0, abOutput.Length));
                textWriter.Write('"');
            }
        }


        /// <summary>
        /// Writes source multiplier times in a row; zero or a negative count writes nothing.
        /// </summary>
        public static void WriteMultiple(TextWriter textWriter, string source, int multiplier)
        {
            for (int iLoop = 0; iLoop < multiplier; iLoop++)
                textWriter.Write(source);
        }


        public static string EncodeJSONString(string strSource)
        {
            if (String.IsNullOrEmpty(strSource))
                return String.Empty;

            StringBuilder sbWriteOut = new StringBuilder();

            foreach (char cVal in strSource)
            {
                switch (cVal)
                {
                    // Special chars for escaping
                    // --------------------------
                    case '\t':
                        sbWriteOut.Append(@"\t");
                        continue;
                    case '\r':
                        sbWriteOut.Append(@"\r");
                        continue;
                    case '\n':
                        sbWriteOut.Append(@"\n");
                        continue;

                    case '"':
                    case '/':
                    case '\\':
                        sbWriteOut.Append('\\');
                        sbWriteOut.Append(cVal);
                        continue;
                }

                if (cVal < ' ')
                {
                    sbWriteOut.Append("\\u");
                    sbWriteOut.Append(((int)cVal).ToString("X4", NumberFormatInfo.InvariantInfo));
                    continue;
                }

                sbWriteOut.Append(cVal);
            }

            return sbWriteOut.ToString();
        }


        /// <summary>
        /// Runs a writer callback against a fresh StringWriter and returns what it wrote, which
        /// lets FormatText reuse the stream writers to build strings.
        /// </summary>
        private static string Capture(Action<TextWriter> write)
        {
            using (var writer = new StringWriter())
            {
                write(writer);
                return writer.ToString();
            }
        }


        /// <summary>
        /// Removes one quote from each end only when both ends have one, so "01:30:00" becomes
        /// 01:30:00. A lone quote, or text without quotes, passes through unchanged.
        /// </summary>
        private static string StripQuotes(string text)
        {
            if (String.IsNullOrEmpty(text))
                return text;

            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
                return text.Substring(1, text.Length - 2);

            return text;
        }
    }
}
