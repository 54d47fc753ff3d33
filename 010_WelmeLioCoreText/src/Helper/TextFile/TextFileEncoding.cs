/*
 * Works out which text encoding a file or stream uses, and maps between an enum of supported
 * encodings, .NET Encoding objects and short header names. Detection reads one block of up to
 * 32768 bytes and tries its steps in order: first a byte order mark, then an encoding name on a
 * short first line, then a test of the bytes as UTF-8 that falls back to the caller's default. The
 * string-path overloads open the file read-only and delegate to the stream overloads. The
 * overloads without a header out-parameter skip the first-line name step. CreateEncoding turns a
 * detected value into an Encoding, while DecodeEncoding and GetEncodingHeader map back the other
 * way.
 */
using System;
using System.IO;
using System.Text;

namespace WelmeLio.Core.Text.TextFile
{
    public static class TextFileEncoding
    {
        /// <summary>
        /// Specific covers an encoding with no member of its own. CreateEncoding gives null for it,
        /// and DecodeEncoding returns it for any code page it does not map.
        /// </summary>
        public enum EncodingSupported
        {
            ASCII,
            ANSI,
            UTF8_NOBOM,
            UTF7,
            UTF8,
            UTF16_LE,
            UTF16_BE,
            UTF32_LE,
            UTF32_BE,
            Specific
        }

        /// <summary>
        /// Detection only ever looks at this many leading bytes, taken in one Read call.
        /// </summary>
        private const int BUFFER_SIZE = 32768;

        /// <summary>
        /// Returns null when detection yields Specific. That only happens when Specific is passed
        /// as encodingDefault and the content test falls back to it. strEncodingHeader is the
        /// first-line name that decided the result, or empty.
        /// </summary>
        public static Encoding GetFileEncoding(string srcFile, EncodingSupported encodingDefault, out string strEncodingHeader)
        {
            int preambleLength;

            return CreateEncoding(DetectFileEncoding(srcFile, encodingDefault, out preambleLength, out strEncodingHeader), true);
        }
        public static EncodingSupported DetectFileEncoding(string srcFile, EncodingSupported encodingDefault, out string strEncodingHeader)
        {
            using (FileStream stream = new FileStream(srcFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                int preambleLength;

                return DetectFileEncoding(stream, encodingDefault, out preambleLength, out strEncodingHeader);
            }
        }
        public static EncodingSupported DetectFileEncoding(string srcFile, EncodingSupported encodingDefault, out int preambleLength, out string strEncodingHeader)
        {
            using (FileStream stream = new FileStream(srcFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return DetectFileEncoding(stream, encodingDefault, out preambleLength, out strEncodingHeader);
            }
        }
        /// <summary>
        /// Reads from the stream's current position with a single Read, which may return fewer
        /// bytes than are available, and leaves the position after those bytes. A caller that
        /// decodes afterwards must reposition, skipping preambleLength bytes when a BOM matched.
        /// preambleLength stays 0 when a header name or the content decides.
        /// </summary>
        public static EncodingSupported DetectFileEncoding(Stream streamSource, EncodingSupported encodingDefault, out int preambleLength, out string strEncodingHeader)
        {
            EncodingSupported encodingHeader;
            byte[] buffer = new byte[BUFFER_SIZE];

            strEncodingHeader = String.Empty;

            int intBytesRead = streamSource.Read(buffer, 0, buffer.Length);

            // The BOM test uses only the bytes actually read, so a stream shorter than a mark
            // cannot match on leftover zeros.
            if (DetectBOMEncoding(buffer, intBytesRead, out encodingHeader, out preambleLength))
            {
                return encodingHeader;
            }

            // The header and content steps get the whole buffer. Bytes past intBytesRead stay
            // zero: they never end the first line, and the UTF-8 test treats them as one-byte
            // characters.
            if (DetectHeaderEncoding(buffer, out encodingHeader, out strEncodingHeader))
            {
                return encodingHeader;
            }

            return DetectBufferEncoding(buffer, encodingDefault);
        }

        public static Encoding GetFileEncoding(string srcFile, EncodingSupported encodingDefault)
        {
            return CreateEncoding(DetectFileEncoding(srcFile, encodingDefault), true);
        }
        public static EncodingSupported DetectFileEncoding(string srcFile, EncodingSupported encodingDefault)
        {
            using (FileStream stream = new FileStream(srcFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                int preambleLength;

                return DetectFileEncoding(stream, encodingDefault, out preambleLength);
            }
        }
        /// <summary>
        /// Same as the overload above but without the first-line name step, so a file that only
        /// names its encoding in text is judged by its content.
        /// </summary>
        public static EncodingSupported DetectFileEncoding(Stream streamSource, EncodingSupported encodingDefault, out int preambleLength)
        {
            EncodingSupported encodingHeader;
            byte[] buffer = new byte[BUFFER_SIZE];

            int intBytesRead = streamSource.Read(buffer, 0, buffer.Length);

            if (DetectBOMEncoding(buffer, intBytesRead, out encodingHeader, out preambleLength))
            {
                return encodingHeader;
            }

            return DetectBufferEncoding(buffer, encodingDefault);
        }

        public static EncodingSupported DetectBufferEncoding(byte[] abTest, EncodingSupported encodingDefault)
        {
            int intMaxCharLen;

            // Cutting an incomplete trailing sequence first keeps a block that ends mid-character
            // from failing the UTF-8 test.
            if (IsUtf8(abTest, TrimIncompleteTail(abTest, abTest.Length), out intMaxCharLen))
            {
                // Valid UTF-8 with at least one multi-byte character is reported as UTF-8 without
                // BOM.
                if (intMaxCharLen > 1)
                {
                    return EncodingSupported.UTF8_NOBOM;
                }
                else if (intMaxCharLen == 1)
                {
                    // Both arms yield encodingDefault, so pure 7-bit content is reported as
                    // whatever default the caller passed.
                    return (encodingDefault != EncodingSupported.ASCII ? encodingDefault : EncodingSupported.ASCII);
                }
            }
            else if (intMaxCharLen == 1)
            {
                // Invalid UTF-8 where every character before the first bad byte was single-byte is
                // taken as the ANSI code page.
                return EncodingSupported.ANSI;
            }

            // Reached for invalid data with a multi-byte sequence before the bad byte, for a bad
            // first byte, and for an empty array.
            return encodingDefault;
        }

        /// <summary>
        /// Returns false with UTF8_NOBOM and a zero preambleLength when no mark matches. The
        /// four-byte UTF-32 LE mark is tested before the two-byte UTF-16 LE one because it begins
        /// with the same two bytes; in the other order a UTF-32 LE file would be reported as UTF-16
        /// LE.
        /// </summary>
        public static bool DetectBOMEncoding(byte[] abTest, int intBytesRead, out EncodingSupported encodingHeader, out int preambleLength)
        {
            preambleLength = 0;
            encodingHeader = EncodingSupported.UTF8_NOBOM;
            if (intBytesRead >= 3 && abTest[0] == 0xEF && abTest[1] == 0xBB && abTest[2] == 0xBF)
            {
                preambleLength = 3;
                encodingHeader = EncodingSupported.UTF8;
                return true; // UTF8
            }
            else if (intBytesRead >= 4 && abTest[0] == 0x00 && abTest[1] == 0x00 && abTest[2] == 0xFE && abTest[3] == 0xFF)
            {
                preambleLength = 4;
                encodingHeader = EncodingSupported.UTF32_BE;
                return true; // UTF32_BE
            }
            else if (intBytesRead >= 4 && abTest[0] == 0xFF && abTest[1] == 0xFE && abTest[2] == 0x00 && abTest[3] == 0x00)
            {
                preambleLength = 4;
                encodingHeader = EncodingSupported.UTF32_LE;
                return true; // UTF32_LE
            }
            else if (intBytesRead >= 2 && abTest[0] == 0xFE && abTest[1] == 0xFF)
            {
                preambleLength = 2;
                encodingHeader = EncodingSupported.UTF16_BE;
                return true; // UTF16_BE
            }
            else if (intBytesRead >= 2 && abTest[0] == 0xFF && abTest[1] == 0xFE)
            {
                preambleLength = 2;
                encodingHeader = EncodingSupported.UTF16_LE;
                return true; // UTF16_LE
            }
            // The UTF-7 signature is matched on its first three bytes only.
            if (intBytesRead >= 3 && abTest[0] == 0x2b && abTest[1] == 0x2f && abTest[2] == 0x76)
            {
                preambleLength = 3;
                encodingHeader = EncodingSupported.UTF7;
                return true; // UTF7
            }

            return false;
        }

        /// <summary>
        /// The out string is the raw first line decoded as ASCII, before ParseEncodingHeader strips
        /// it. It stays empty when no name is recognised.
        /// </summary>
        public static bool DetectHeaderEncoding(byte[] abTest, out EncodingSupported encodingHeader, out string strEncodingHeader)
        {
            string strEncodingString = ReadEncodingHeader(abTest, abTest.Length);
            strEncodingHeader = String.Empty;

            if (ParseEncodingHeader(strEncodingString, out encodingHeader))
            {
                strEncodingHeader = strEncodingString;
                return true;
            }

            return false;
        }

        /// <summary>
        /// bAllowANSI only matters for values outside the enum, choosing between Encoding.Default
        /// and BOM-less UTF-8. UTF8 gives Encoding.UTF8, whose preamble is a BOM, while UTF8_NOBOM
        /// gives an instance with an empty preamble.
        /// </summary>
        public static Encoding CreateEncoding(EncodingSupported encodingSupported, bool bAllowANSI)
        {
            switch (encodingSupported)
            {
                case EncodingSupported.ASCII:
                    return Encoding.ASCII;
                case EncodingSupported.ANSI:
                    return Encoding.Default;
                case EncodingSupported.UTF8_NOBOM:
                    return new UTF8Encoding(false);
                case EncodingSupported.UTF7:
                    return Encoding.UTF7;
                case EncodingSupported.UTF8:
                    return Encoding.UTF8;
                case EncodingSupported.UTF16_LE:
                    return Encoding.Unicode;
                case EncodingSupported.UTF16_BE:
                    return Encoding.BigEndianUnicode;
                case EncodingSupported.UTF32_LE:
                    return Encoding.UTF32;
                case EncodingSupported.UTF32_BE:
                    // Code page 12001 is big-endian UTF-32, which has no static property on
                    // Encoding.
                    return Encoding.GetEncoding(12001);
                case EncodingSupported.Specific: // Preserve Code Page
                    // Callers of CreateEncoding and GetFileEncoding must handle this null.
                    return null;
                default:
                    return (bAllowANSI ? Encoding.Default : new UTF8Encoding(false));
            }
        }
        /// <summary>
        /// Extension method. A null encoding or preamble counts as zero bytes; for example
        /// Encoding.UTF8 gives 3 and new UTF8Encoding(false) gives 0.
        /// </summary>
        public static int GetPreambleLength(this Encoding encoding)
        {
            if (encoding == null) { return 0; }

            byte[] preamble = encoding.GetPreamble();
            if (preamble == null) { return 0; }

            return preamble.Length;
        }

        /// <summary>
        /// Strips every character other than ASCII letters, digits and hyphens, then matches
        /// upper-cased. For example "utf_8" becomes "UTF8" and maps to UTF8_NOBOM. Names without an
        /// LE or BE suffix map to big-endian. When nothing matches, including an empty string, it
        /// returns false with UTF8_NOBOM.
        /// </summary>
        public static bool ParseEncodingHeader(string strEndoding, out EncodingSupported encodingSupported)
        {
            strEndoding = System.Text.RegularExpressions.Regex.Replace(strEndoding, "[^A-Za-z0-9-]", String.Empty);

            switch (strEndoding.ToUpper())
            {
                case "ASCII":
                    encodingSupported = EncodingSupported.ASCII;
                    return true;
                case "ANSI":
                case "CP1252":
                case "CP-1252":
                    encodingSupported = EncodingSupported.ANSI;
                    return true;
                case "UTF-8":
                case "UTF8":
                    encodingSupported = EncodingSupported.UTF8_NOBOM;
                    return true;
                case "UTF-7":
                case "UTF7":
                    encodingSupported = EncodingSupported.UTF7;
                    return true;
                case "UTF16LE":
                case "UTF-16LE":
                    encodingSupported = EncodingSupported.UTF16_LE;
                    return true;
                case "UTF16":
                case "UTF-16":
                case "UTF16BE":
                case "UTF-16BE":
                    encodingSupported = EncodingSupported.UTF16_BE;
                    return true;
                case "UTF32LE":
                case "UTF-32LE":
                    encodingSupported = EncodingSupported.UTF32_LE;
                    return true;
                case "UTF32":
                case "UTF-32":
                case "UTF32BE":
                case "UTF-32BE":
                    encodingSupported = EncodingSupported.UTF32_BE;
                    return true;
            }

            encodingSupported = EncodingSupported.UTF8_NOBOM;
            return false;
        }
        /// <summary>
        /// Inverse of ParseEncodingHeader for every value here, except that UTF8 and UTF8_NOBOM
        /// share "UTF-8", which parses back to UTF8_NOBOM. Specific and values outside the enum
        /// give an empty string.
        /// </summary>
        public static string GetEncodingHeader(EncodingSupported encodingSupported)
        {
            switch (encodingSupported)
            {
                case EncodingSupported.ASCII:
                    return "ASCII";
                case EncodingSupported.ANSI:
                    return "CP1252";
                case EncodingSupported.UTF8_NOBOM:
                    return "UTF-8";
                case EncodingSupported.UTF7:
                    return "UTF-7";
                case EncodingSupported.UTF8:
                    return "UTF-8";
                case EncodingSupported.UTF16_LE:
                    return "UTF-16LE";
                case EncodingSupported.UTF16_BE:
                    return "UTF-16";
                case EncodingSupported.UTF32_LE:
                    return "UTF-32LE";
                case EncodingSupported.UTF32_BE:
                    return "UTF-32";
            }

            return String.Empty;
        }

        public static EncodingSupported DecodeEncoding(Encoding encDetect)
        {
            if (encDetect == null) { return EncodingSupported.UTF8_NOBOM; }

            // The platform default code page is matched first, so if it equals one of the code
            // pages in the switch below, that encoding is reported as ANSI instead.
            if (encDetect.CodePage == Encoding.Default.CodePage) { return EncodingSupported.ANSI; }

            switch (encDetect.CodePage)
            {
                case 20127:
                    return EncodingSupported.ASCII;
                case 65001:
                    // UTF-8 is split by preamble: an encoding that writes a BOM maps to UTF8, and
                    // one that writes none maps to UTF8_NOBOM.
                    return (encDetect.GetPreamble().Length == 0 ? EncodingSupported.UTF8_NOBOM : EncodingSupported.UTF8);
                case 65000:
                    return EncodingSupported.UTF7;
                case 1200:
                    return EncodingSupported.UTF16_LE;
                case 1201:
                    return EncodingSupported.UTF16_BE;
                case 12000:
                    return EncodingSupported.UTF32_LE;
                case 12001:
                    return EncodingSupported.UTF32_BE;
                default:
                    return EncodingSupported.Specific;
            }
        }

        /// <summary>
        /// Scans at most the first ten bytes for CR or LF and returns the bytes before the first
        /// one as ASCII text. For example, "UTF-16LE" followed by CR puts the break at index 8 and
        /// yields an eight-character name. A first line of ten or more bytes, or no break at all,
        /// gives an empty string.
        /// </summary>
        private static string ReadEncodingHeader(byte[] buffer, int length)
        {
            string strHeader = String.Empty;

            for (int intPosition = 0; intPosition < Math.Min(length, 10); intPosition++)
            {
                if (buffer[intPosition] == 0x0d || buffer[intPosition] == 0x0a)
                {
                    strHeader = Encoding.ASCII.GetString(buffer, 0, intPosition);
                    break;
                }
            }

            return strHeader;
        }

        /// <summary>
        /// Returns length minus an incomplete multi-byte sequence at the end, if there is one. It
        /// walks back over at most three continuation bytes (80..BF) to a candidate lead byte. If
        /// that lead is in C2..F4 and its sequence (2 bytes up to DF, 3 up to EF, 4 above) runs
        /// past length, the cut is made at the lead. Example: length 10 ending E2 82 at indexes 8
        /// and 9 steps back to 8, needs 3 bytes, 8 + 3 &gt; 10, so 8 is returned.
        /// </summary>
        private static int TrimIncompleteTail(byte[] buffer, int length)
        {
            int lead = length - 1;
            while (lead >= 0 && lead > length - 4 && buffer[lead] >= 0x80 && buffer[lead] <= 0xbf)
            {
                lead--;
            }
            if (lead < 0 || buffer[lead] < 0xc2 || buffer[lead] > 0xf4)
            {
                // No lead byte in reach, or a byte that cannot start a sequence, leaves the length
                // unchanged so IsUtf8 can judge those bytes itself.
                return length;
            }
            int needed = buffer[lead] >= 0xf0 ? 4 : (buffer[lead] >= 0xe0 ? 3 : 2);
            return (lead + needed > length) ? lead : length;
        }

        /// <summary>
        /// Walks the buffer one sequence at a time through IsValid and records the longest sequence
        /// seen in intMaxCharLen. It returns false at the first invalid byte, so intMaxCharLen
        /// reflects only the bytes before that point, which DetectBufferEncoding uses to tell ANSI
        /// text from other data.
        /// </summary>
        private static bool IsUtf8(byte[] buffer, int length, out int intMaxCharLen)
        {
            int intPosition = 0;
            int bytes = 0;

            intMaxCharLen = 0;
            while (intPosition < length)
            {
                if (!IsValid(buffer, intPosition, length, ref bytes))
                {
                    return false;
                }
                intMaxCharLen = Math.Max(intMaxCharLen, bytes);
                intPosition += bytes;
            }
            return true;
        }
        /// <summary>
        /// Checks the one UTF-8 sequence starting at position and sets bytes to its length, 1 to 4,
        /// on success. A sequence that would run past length fails rather than reading beyond it.
        /// </summary>
        private static bool IsValid(byte[] buffer, int position, int length, ref int bytes)
        {
            // reference : http://www.w3.org/International/questions/qa-forms-utf-8.en.php

            if (length > buffer.Length)
            {
                // Thrown only when length exceeds the array, so every index checked below stays
                // inside it.
                throw new ArgumentException("Invalid length");
            }

            if (position > length - 1)
            {
                bytes = 0;
                return true;
            }

            byte ch = buffer[position];

            if (ch <= 0x7F)
            {
                bytes = 1;
                return true;
            }

            // C0 and C1 are excluded because they could only start overlong two-byte forms.
            if (ch >= 0xc2 && ch <= 0xdf)
            {
                if (position > length - 2)
                {
                    bytes = 0;
                    return false;
                }
                if (((buffer[position + 1] < 0x80) || (buffer[position + 1] > 0xbf)))
                {
                    bytes = 0;
                    return false;
                }

                bytes = 2;
                return true;
            }
            else if (ch == 0xe0)
            {
                if (position > length - 3)
                {
                    bytes = 0;
                    return false;
                }
                // After E0 the second byte must be A0..BF; lower values would encode a code point
                // that fits in two bytes.
                if (((buffer[position + 1] < 0xa0) || (buffer[position + 1] > 0xbf)) ||
                     ((buffer[position + 2] < 0x80) || (buffer[position + 2] > 0xbf)))
                {
                    bytes = 0;
                    return false;
                }


                bytes = 3;
                return true;
            }
            else if (ch >= 0xe1 && ch <= 0xef)
            {
                if (position > length - 3)
                {
                    bytes = 0;
                    return false;
                }
                if (((buffer[position + 1] < 0x80) || (buffer[position + 1] > 0xbf)) ||
                     ((buffer[position + 2] < 0x80) || (buffer[position + 2] > 0xbf)))
                {
                    bytes = 0;
                    return false;
                }

                bytes = 3;
                return true;
            }
            else if (ch == 0xf0)
            {
                if (position > length - 4)
                {
                    bytes = 0;
                    return false;
                }
                // After F0 the second byte must be 90..BF, which rules out four-byte forms of code
                // points that fit in three.
                if (((buffer[position + 1] < 0x90) || (buffer[position + 1] > 0xbf)) ||
                     ((buffer[position + 2] < 0x80) || (buffer[position + 2] > 0xbf)) ||
                      ((buffer[position + 3] < 0x80) || (buffer[position + 3] > 0xbf)))
                {
                    bytes = 0;
                    return false;
                }


                bytes = 4;
                return true;
            }
            else if (ch == 0xf4)
            {
                if (position > length - 4)
                {
                    bytes = 0;
                    return false;
                }
                // After F4 the second byte is held to 80..8F, which keeps the decoded value at or
                // below U+10FFFF.
                if (((buffer[position + 1] < 0x80) || (buffer[position + 1] > 0x8f)) ||
                     ((buffer[position + 2] < 0x80) || (buffer[position + 2] > 0xbf)) ||
                      ((buffer[position + 3] < 0x80) || (buffer[position + 3] > 0xbf)))
                {
                    bytes = 0;
                    return false;
                }


                bytes = 4;
                return true;
            }
            else if (ch >= 0xf1 && ch <= 0xf3)
            {
                if (position > length - 4)
                {
                    bytes = 0;
                    return false;
                }
                if (((buffer[position + 1] < 0x80) || (buffer[position + 1] > 0xbf)) ||
                     ((buffer[position + 2] < 0x80) || (buffer[position + 2] > 0xbf)) ||
                      ((buffer[position + 3] < 0x80) || (buffer[position + 3] > 0xbf)))
                {
                    bytes = 0;
                    return false;
                }

                bytes = 4;
                return true;
            }

            // Reached for continuation bytes in lead position and for F5..FF. bytes keeps its
            // previous value here, which IsUtf8 ignores because it stops at once.
            return false;
        }
    }
}
