using System;
using System.Globalization;
using System.IO;
using WelmeLio.Core.Text.Serialisation.Accessor;
using WelmeLio.Core.Text.Serialisation.JSON.Output;

namespace WelmeLio.Core.Text.Serialisation.JSON.Text
{
    /// <summary>
    /// Converts a C# object into JSON string
    /// </summary>
    public static class Formatter
    {
        /// <summary>
        /// Writes the object to the text writer
        /// </summary>
        public static void Write(TextWriter textWriter, TypeMeta typeMeta, object objSource, OutputOptions options)
        {
            // Null and DBNull become the bare literal null before the value code is looked at, so
            // typeMeta is only read for non-null values.
            if (objSource == null || objSource is DBNull)
            {
                textWriter.Write("null");
                return;
            }

            // Value codes with no case here, such as containers or Unknown, write nothing at all.
            switch (typeMeta.ValueType)
            {
                case ValueCode.Boolean:
                    textWriter.Write(((bool)objSource) ? "true" : "false");
                    break;
                case ValueCode.Char:
                    WriteString(textWriter, ((char)objSource).ToString(), options);
                    break;

                case ValueCode.Int8:
                case ValueCode.UInt8:
                case ValueCode.Int16:
                case ValueCode.UInt16:
                case ValueCode.Int32:
                case ValueCode.UInt32:
                case ValueCode.Int64:
                case ValueCode.UInt64:
                    // Integers are formatted with the invariant culture so the negative sign is
                    // always the ASCII hyphen.
                    textWriter.Write(((IFormattable)objSource).ToString(null, CultureInfo.InvariantCulture));
                    break;
                case ValueCode.Single:
                    // The "R" round-trip format with the invariant culture gives text that
                    // Parser's invariant TryParse reads back to the same float.
                    textWriter.Write(((float)objSource).ToString("R", CultureInfo.InvariantCulture));
                    break;
                case ValueCode.Double:
                    textWriter.Write(((double)objSource).ToString("R", CultureInfo.InvariantCulture));
                    break;
                case ValueCode.Decimal:
                    // The invariant culture keeps '.' as the decimal separator whatever the thread
                    // culture is.
                    textWriter.Write(((decimal)objSource).ToString(CultureInfo.InvariantCulture));
                    break;

                case ValueCode.DateTime:
                    WriteDateTime(textWriter, (DateTime)objSource, options);
                    break;
                case ValueCode.String:
                    WriteString(textWriter, (objSource as string), options);
                    break;
                case ValueCode.Enum:
                    WriteEnum(textWriter, typeMeta, (Enum)objSource, options);
                    break;
                case ValueCode.Guid:
                    WriteGuid(textWriter, (Guid)objSource, options);
                    break;
                case ValueCode.ByteArray:
                    // objSource is already known to be non-null here, so WriteBytes writes the
                    // quoted Base64 whenever the value really is a byte[].
                    WriteBytes(textWriter, objSource as byte[]);
                    break;
            }
        }

        public static void WriteGuid(TextWriter textWriter, Guid g, OutputOptions options)
        {
            // Fast GUIDs are written as Base64 of the 16 raw bytes (24 characters) inside
            // quotes; ParseGuid tells the two forms apart by length.
            if (options.UseFastGuid)
            {
                WriteBytes(textWriter, g.ToByteArray());
                return;
            }

            textWriter.Write('\"');
            // Guid.ToString() gives the 36-character hyphenated form, which is longer than the 30
            // characters ParseGuid uses to choose the text constructor.
            textWriter.Write(g.ToString());
            textWriter.Write('\"');
        }

        public static void WriteEnum(TextWriter textWriter, TypeMeta typeMeta, Enum e, OutputOptions options)
        {

            // Flags enums are always written as numbers, whatever UseValuesOfEnums says; otherwise
            // the name is quoted, and Enum.Parse in Parser reads either form.
            if (options.UseValuesOfEnums || typeMeta.IsEnumFlags)
            {
                textWriter.Write(Convert.ToInt32(e));
                return;
            }
            
            textWriter.Write('\"');
            textWriter.Write(e.ToString());
            textWriter.Write('\"');
        }

        public static void WriteDateTime(TextWriter textWriter, DateTime dateTime, OutputOptions options)
        {
            // Without UseUTCDateTime the value is written as it stands, whatever its Kind, and no
            // 'Z' is added.
            DateTime d = dateTime;

            if (options.UseUTCDateTime)
            {
                d = dateTime.ToUniversalTime();
            }

            // The layout is "yyyy-MM-dd HH:mm:ss", then ".fff" if milliseconds are on, then 'Z'
            // for UTC, so ParseDateTime finds the year at 0, month at 5, day at 8, hour at 11,
            // minute at 14, second at 17 and the optional '.' at 19.
            textWriter.Write('\"');
            textWriter.Write(d.Year.ToString("0000", NumberFormatInfo.InvariantInfo));
            textWriter.Write('-');
            textWriter.Write(d.Month.ToString("00", NumberFormatInfo.InvariantInfo));
            textWriter.Write('-');
            textWriter.Write(d.Day.ToString("00", NumberFormatInfo.InvariantInfo));
            textWriter.Write(' ');
            textWriter.Write(d.Hour.ToString("00", NumberFormatInfo.InvariantInfo));
            textWriter.Write(':');
            textWriter.Write(d.Minute.ToString("00", NumberFormatInfo.InvariantInfo));
            textWriter.Write(':');
            textWriter.Write(d.Second.ToString("00", NumberFormatInfo.InvariantInfo));

            if (options.DateTimeMilliseconds)
            {
                textWriter.Write('.');
                textWriter.Write(d.Millisecond.ToString("000", NumberFormatInfo.InvariantInfo));
            }

            if (options.UseUTCDateTime)
            {
                textWriter.Write('Z');
            }

            textWriter.Write('\"');
        }

        public static void WriteString(TextWriter textWriter, string strEncode, OutputOptions options)
        {
            int nLength = strEncode.Length;

            textWriter.Write('\"');
            for (var nIndex = 0; nIndex < nLength; nIndex++)
            {
                Char c = strEncode[nIndex];
                switch (c)
                {
                    // Tab, CR and LF get their short escapes, and a quote or backslash is prefixed
                    // with a backslash, so the quoted text stays a single JSON string.
                    case '\t':
                        textWriter.Write("\\t"); 
                        break;
                    case '\r':
                        textWriter.Write("\\r"); 
                        break;
                    case '\n':
                        textWriter.Write("\\n"); 
                        break;
                    case '"':
                    case '\\':
                        textWriter.Write('\\'); 
                        textWriter.Write(c);
                        break;
                    default:
                        if (options.UseEscapedUnicode)
                        {
                            if ((((c < ' ') || (c > 128))))
                            {
                                textWriter.Write("\\u"); 
                                textWriter.Write(((int)c).ToString("X4", NumberFormatInfo.InvariantInfo));
                            }
                            else
                            {
                                textWriter.Write(c); 
                            }
                        }
                        else
                        {
                            textWriter.Write(c);
                        }
                        break;
                }
            }
            textWriter.Write('\"');
        }

        public static void WriteBytes(TextWriter textWriter, byte[] abOutput)
        {
            if (abOutput != null)
            {
                textWriter.Write('\"');
                // Base64FormattingOptions.None inserts no line breaks, so long arrays stay on one
                // line inside the quotes.
                textWriter.Write(Convert.ToBase64String(abOutput, 0, abOutput.Length, Base64FormattingOptions.None));
                textWriter.Write('\"');
            }
        }

        /// <summary>
        /// Writes source once for each count of multiplier, so a multiplier of zero or less writes
        /// nothing.
        /// </summary>
        public static void WriteMultiple(TextWriter textWriter, string source, int multiplier)
        {
            for (var nCounter = 0; nCounter < multiplier; nCounter++)
            {
                textWriter.Write(source);
            }
        }
    }
}
