/*
 * Wraps one System.Drawing property item whose id is a defined EXIFTagID, keeping its tag, type
 * code, byte buffer and declared length. Value decodes the bytes on first read through
 * ParsedObject, chosen by the type code, and caches the result for later reads. ToString uses that
 * parsed value to turn some tags into readable text, such as aperture, exposure, flash,
 * orientation, metering, light source and resolution, and otherwise falls back to the parsed
 * value's own text. Strings shaped like a date and time become DateTime values. Undefined-type
 * buffers are tried as text with an encoding prefix, then as plain characters, then shown as a hex
 * dump. The nested Rational and URational types read a numerator and denominator from eight bytes.
 */
using System;
using System.Text;
using SD = System.Drawing;
using SDI = System.Drawing.Imaging;

namespace WelmeLio.Core.IO.FileTags.EXIF
{
    /// <summary>
    /// Represents access to an image's EXIF properties.
    /// </summary>
    public class EXIFProperty
    {
        // Fields...
        private EXIFTagID m_kicEXIFCode = 0;
        /// <summary>
        /// Raw type code cast from PropertyItem.Type; it alone decides how ParsedObject decodes the
        /// buffer.
        /// </summary>
        private EXIFType m_ptEXIFType = 0;
        /// <summary>
        /// Byte count reported by PropertyItem.Len; string and undefined decoding use this as the
        /// data extent rather than m_abData.Length.
        /// </summary>
        private int m_nLen = 0;
        /// <summary>
        /// Buffer as assigned from PropertyItem.Value; RawValue hands out this same array
        /// reference.
        /// </summary>
        private byte[] m_abData = null;
        /// <summary>
        /// Cache filled by the first read of Value; null means the bytes have not been parsed yet.
        /// </summary>
        private object m_objValue = null;

        // Initialization...
        /// <summary>
        /// Creates a new instance of the class
        /// </summary>
        /// <param name="piSource"></param>
        internal EXIFProperty(SDI.PropertyItem piSource)
        {
            // Ids outside EXIFTagID are rejected with ArgumentOutOfRangeException, so every
            // instance carries a defined tag; EXIFPropertyCollection.AddProperties makes the same
            // check before constructing, so it skips such items instead of throwing.
            if (Enum.IsDefined(typeof(EXIFTagID), piSource.Id))
                m_kicEXIFCode = (EXIFTagID)piSource.Id;
            else
                throw new ArgumentOutOfRangeException("Unknown EXIF code '" + piSource.Id.ToString() + "'");
            // The type code is cast without a check; a value that matches no case in ParsedObject
            // leaves Value as an empty string.
            m_ptEXIFType = (EXIFType)piSource.Type;
            m_abData = piSource.Value;
            m_nLen = piSource.Len;
        }

        // Properties...
        /// <summary>
        /// Gets the EXIF type
        /// </summary>
        public EXIFType EXIFType
        {
            get { return m_ptEXIFType; }
        }
        /// <summary>
        /// Gets the EXIF code
        /// </summary>
        public EXIFTagID EXIFCode
        {
            get { return m_kicEXIFCode; }
        }
        /// <summary>
        /// Gets the raw EXIF value
        /// </summary>
        public byte[] RawValue
        {
            get { return m_abData; }
        }
        /// <summary>
        /// Gets the length of the data
        /// </summary>
        public int Length
        {
            get { return m_nLen; }
        }
        /// <summary>
        /// Gets the value of the EXIF field as a parsed object
        /// </summary>
        public object Value
        {
            get
            {
                // ToString, GetRationalValue and GetUShortValue all read through here, so the
                // bytes are parsed once and the same object is reused afterwards.
                if (m_objValue == null) m_objValue = ParsedObject();
                return m_objValue;
            }
        }

        // Methods...
        /// <summary>
        /// Gets a string representation of the property
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Stays empty when a special-cased tag does not hold the expected kind of value, for
            // example a rational tag stored as a signed Rational.
            string strReturn = string.Empty;

            // Special conversions...
            switch (m_kicEXIFCode)
            {
                // The stored value is an exponent and the f-number is sqrt(2) raised to it, so 5/1
                // gives 1.414^5 ≈ 5.657 and prints "5.7"; the 1d factor forces floating division,
                // so a zero denominator yields infinity or NaN instead of an exception.
                case EXIFTagID.ApertureValue:
                    // Only an UnsignedRational type yields a URational here; any other type
                    // returns null and the text stays empty.
                    URational urtValue = this.GetRationalValue();
                    if (urtValue != null)
                    {
                        double nfValue = Math.Pow(Math.Sqrt(2d), urtValue.Numerator * 1d / urtValue.Denominator);
                        strReturn = string.Format("{0:F1}", nfValue);
                    }
                    break;
                // The fraction is printed unreduced, so 10/1000 prints "10/1000 s".
                case EXIFTagID.ExposureTime:
                    urtValue = this.GetRationalValue();
                    if (urtValue != null)
                        strReturn = string.Format("{0}/{1} s", urtValue.Numerator, urtValue.Denominator);
                    break;
                case EXIFTagID.Flash:
                    // The ushort.MaxValue fallback, 65535, matches no case, so a value that is not
                    // a two-byte unsigned type prints "???".
                    switch (this.GetUShortValue(ushort.MaxValue))
                    {
                        case 0:
                            strReturn = "No Flash";
                            break;
                        case 1:
                            strReturn = "Flash";
                            break;
                        case 5:
                            strReturn = "Flash Fired, No Strobe Return";
                            break;
                        case 7:
                            strReturn = "Flash With Strobe Return";
                            break;
                        default:
                            strReturn = "???";
                            break;
                    }
                    break;
                // N0 rounds to a whole number with current-culture group separators, so 63/10
                // gives 6.3 and prints "6 mm".
                case EXIFTagID.FocalLength:
                    urtValue = this.GetRationalValue();
                    if (urtValue != null)
                        strReturn = string.Format("{0:N0} mm", urtValue.Numerator * 1d / urtValue.Denominator);
                    break;
                // Codes 1 to 8 name where row 0 and column 0 of the stored image lie; anything
                // else prints "???".
                case EXIFTagID.Orientation:
                    switch (this.GetUShortValue(ushort.MaxValue))
                    {
                        case 1:
                            strReturn = "Top left side";
                            break;
                        case 2:
                            strReturn = "Top right side";
                            break;
                        case 3:
                            strReturn = "Bottom right side";
                            break;
                        case 4:
                            strReturn = "Bottom left side";
                            break;
                        case 5:
                            strReturn = "Left side top";
                            break;
                        case 6:
                            strReturn = "Right side top";
                            break;
                        case 7:
                            strReturn = "Right side bottom";
                            break;
                        case 8:
                            strReturn = "Left side bottom";
                            break;
                        default:
                            strReturn = "???";
                            break;
                    }
                    break;
                case EXIFTagID.MeteringMode:
                    // Code 255 has its own label, distinct from the 65535 fallback used when the
                    // value is not a ushort.
                    switch (this.GetUShortValue(ushort.MaxValue))
                    {
                        case 0:
                            strReturn = "Unknown";
                            break;
                        case 1:
                            strReturn = "Average";
                            break;
                        case 2:
                            strReturn = "Center weighted average";
                            break;
                        case 3:
                            strReturn = "Spot";
                            break;
                        case 4:
                            strReturn = "Multi-spot";
                            break;
                        case 5:
                            strReturn = "Multi-segment";
                            break;
                        case 6:
                            strReturn = "Partial";
                            break;
                        case 255:
                            strReturn = "Other";
                            break;
                        default:
                            strReturn = "???";
                            break;
                    }
                    break;
                case EXIFTagID.LightSource:
                    switch (this.GetUShortValue(ushort.MaxValue))
                    {
                        case 0:
                            strReturn = "Unknown";
                            break;
                        case 1:
                            strReturn = "Daylight";
                            break;
                        case 2:
                            strReturn = "Fluorescent";
                            break;
                        case 3:
                            strReturn = "Tungsten";
                            break;
                        case 10:
                            strReturn = "Flash";
                            break;
                        case 17:
                            strReturn = "Standard light A";
                            break;
                        case 18:
                            strReturn = "Standard light B";
                            break;
                        case 19:
                            strReturn = "Standard light C";
                            break;
                        case 20:
                            strReturn = "D55";
                            break;
                        case 21:
                            strReturn = "D65";
                            break;
                        case 22:
                            strReturn = "D75";
                            break;
                        case 255:
                            strReturn = "Other";
                            break;
                        default:
                            strReturn = "???";
                            break;
                    }
                    break;
                // All four resolution tags share one rational-to-whole-number conversion, so 72/1
                // prints "72".
                case EXIFTagID.XResolution:
                case EXIFTagID.YResolution:
                case EXIFTagID.FocalPlaneXResolution:
                case EXIFTagID.FocalPlaneYResolution:
                    urtValue = this.GetRationalValue();
                    if (urtValue != null)
                    {
                        double nfValue = urtValue.Numerator * 1d / urtValue.Denominator;
                        strReturn = string.Format("{0:N0}", nfValue);
                    }
                    break;
                case EXIFTagID.ResolutionUnit:
                case EXIFTagID.FocalPlaneResolutionUnit:
                    // Codes 1 and 2 both print "dpi" and code 3 prints "dpcm"; other codes and
                    // non-ushort values print "???".
                    switch (this.GetUShortValue(ushort.MaxValue))
                    {
                        case 1:
                            strReturn = "dpi";
                            break;
                        case 2:
                            strReturn = "dpi";
                            break;
                        case 3:
                            strReturn = "dpcm";
                            break;
                        default:
                            strReturn = "???";
                            break;
                    }
                    break;
                default:
                    // For every other tag, a date-shaped string parsed into DateTime prints as
                    // short date plus long time in the current culture, and any other value uses
                    // its own ToString, so rationals print two decimals or "N/A".
                    DateTime? dttValue = Value as DateTime?;
                    if (dttValue.HasValue)
                        return string.Format("{0:d} {0:T}", dttValue);
                    else
                        strReturn = Value.ToString();
                    break;
            }

            return strReturn;
        }

        /// <summary>
        /// Tests if the specified number is a known property code
        /// </summary>
        /// <param name="nID"></param>
        /// <returns></returns>
        public static bool IsKnownCode(int nID)
        {
            return Enum.IsDefined(typeof(EXIFTagID), nID);
        }
        /// <summary>
        /// Parses the EXIF data into a properly typed object
        /// </summary>
        /// <returns></returns>
        private object ParsedObject()
        {
            // Starting value for every type whose buffer is too short for its width, and for a
            // type code that matches no case.
            object objReturn = string.Empty;

            switch (m_ptEXIFType)
            {
                case EXIFType.String:
                    // The count is m_nLen - 1 so the final byte, the NUL that ends an EXIF ASCII
                    // value, is not part of the text.
                    objReturn = System.Text.Encoding.ASCII.GetString(m_abData, 0, m_nLen - 1);
                    // A string whose layout matches a date and time is replaced by a DateTime;
                    // otherwise the text itself is kept.
                    object objDate = ParseDate(objReturn.ToString());
                    if (objDate != null)
                        objReturn = objDate;
                    break;
                // The first byte is returned as a byte, just as in the UnsignedByte case below.
                case EXIFType.SignedByte:
                    if (m_abData.Length > 0)
                        objReturn = m_abData[0];
                    break;
                // Only the first two bytes are read, in the machine's byte order, so a tag holding
                // several values yields just the first.
                case EXIFType.SignedChar:
                    if (m_abData.Length > 1)
                        objReturn = BitConverter.ToInt16(m_abData, 0);
                    break;
                case EXIFType.SignedInt:
                    if (m_abData.Length > 3)
                        objReturn = BitConverter.ToInt32(m_abData, 0);
                    break;
                // The Rational is built even from a short buffer, in which case it holds 0/0 and
                // prints "N/A".
                case EXIFType.SignedRational:
                    objReturn = new Rational(m_abData);
                    break;
                case EXIFType.UnsignedByte:
                    if (m_abData.Length > 0)
                        objReturn = m_abData[0];
                    break;
                case EXIFType.UnsignedChar:
                    if (m_abData.Length > 1)
                        objReturn = BitConverter.ToUInt16(m_abData, 0);
                    break;
                case EXIFType.UnsignedInt:
                    if (m_abData.Length > 3)
                        objReturn = BitConverter.ToUInt32(m_abData, 0);
                    break;
                case EXIFType.UnsignedRational:
                    objReturn = new URational(m_abData);
                    break;
                case EXIFType.Float:
                    if (m_abData.Length > 3)
                        objReturn = BitConverter.ToSingle(m_abData, 0);
                    break;
                case EXIFType.Double:
                    if (m_abData.Length > 7)
                        objReturn = BitConverter.ToDouble(m_abData, 0);
                    break;
                // The hex fallback formats m_nLen bytes as dash-separated pairs such as
                // "30-32-31-30".
                case EXIFType.Undefined:
                    objReturn = ParseUndefined();
                    if (objReturn == null)
                        objReturn = BitConverter.ToString(m_abData, 0, m_nLen);
                    break;
            }
            return objReturn;
        }
        /// <summary>
        /// Reads fixed positions of a "YYYY:MM:DD HH:MM:SS" layout, with the year at 0 and month,
        /// day, hour, minute and second at 5, 8, 11, 14 and 17; separator characters are never
        /// checked, and extra trailing characters are ignored.
        /// </summary>
        private object ParseDate(string strDateTime)
        {
            object objReturn = null;
            // Strings shorter than 19 characters cannot hold every field and are left as text.
            if (strDateTime.Length >= 19)
            {
                try
                {
                    // A non-numeric field or an impossible calendar value throws inside the try,
                    // and the catch turns any such failure into null.
                    int nYear = int.Parse(strDateTime.Substring(0, 4));
                    int nMonth = int.Parse(strDateTime.Substring(5, 2));
                    int nDay = int.Parse(strDateTime.Substring(8, 2));
                    int nHour = int.Parse(strDateTime.Substring(11, 2));
                    int nMinute = int.Parse(strDateTime.Substring(14, 2));
                    int nSecond = int.Parse(strDateTime.Substring(17, 2));
                    objReturn = new DateTime(nYear, nMonth, nDay, nHour, nMinute, nSecond);
                }
                catch
                {
                    objReturn = null;
                }
            }
            return objReturn;
        }

        /// <summary>
        /// Returns any recognized parsed data
        /// </summary>
        /// <returns></returns>
        private object ParseUndefined()
        {
            // Detect an encoding prefix first...
            if (m_nLen >= 8)
            {
                try
                {
                    // The first eight bytes, with trailing NULs trimmed, are taken as an encoding
                    // name, such as "ASCII" padded with NULs; GetEncoding throws for a name it
                    // does not know, and the catch falls through to the character scan below.
                    string strEncoding = System.Text.Encoding.ASCII.GetString(m_abData, 0, 8).TrimEnd('\0');
                    // The text starts after the eight-byte prefix; the m_nLen >= 8 guard keeps
                    // this count from going negative.
                    return System.Text.Encoding.GetEncoding(strEncoding)
                        .GetString(m_abData, 8, m_nLen - 8);
                }
                catch (Exception)
                {
                    // Continue on...
                }
            }

            // Last-ditch effort to show a string...
            StringBuilder sbText = new StringBuilder();
            // Each byte is widened straight to a char, so values 0 to 255 map to the first 256
            // Unicode code points.
            char chCharacter;
            for (int nIndex = 0; nIndex < m_nLen; nIndex++)
            {
                chCharacter = (char)m_abData[nIndex];
                // A NUL ends the text early, so a buffer that starts with NUL gives an empty
                // string instead of a hex dump.
                if (chCharacter == '\0')
                    break;
                // Any control character, including tab and newline, or any symbol character such
                // as '+' or '$', marks the buffer as binary; null then sends ParsedObject to the
                // hex dump.
                if (char.IsControl(chCharacter) || char.IsSymbol(chCharacter))
                    return null;
                sbText.Append(chCharacter);
            }
            return sbText.ToString();
        }

        /// <summary>
        /// Compares up to the specified length of bytes to make sure there is a 'prefix' match
        /// </summary>
        /// <param name="abSource"></param>
        /// <param name="abComp"></param>
        /// <param name="nLength"></param>
        /// <returns></returns>
        private bool CompareBytes(byte[] abSource, byte[] abComp, int nLength)
        {
            // Returns false when either array is shorter than nLength; an nLength of 0 returns
            // true; otherwise it returns true only when the first nLength bytes are equal.
            if (nLength > abSource.Length || nLength > abComp.Length)
                return false;
            int nIndex = 0;
            while (nIndex < nLength && abSource[nIndex] == abComp[nIndex])
                nIndex++;
            return (nIndex == nLength);
        }

        /// <summary>
        /// Gets the value as a rational, or null if the value is not a rational
        /// </summary>
        /// <returns></returns>
        private URational GetRationalValue()
        {
            // Null for a signed Rational or any non-rational value, which the ToString branches
            // treat as nothing to print.
            return Value as URational;
        }
        /// <summary>
        /// Gets the value as an unsigned short with the specified default if it's not an unsigned short
        /// </summary>
        /// <param name="usnDefault"></param>
        /// <returns></returns>
        private ushort GetUShortValue(ushort usnDefault)
        {
            // A ushort appears only when the type code was UnsignedChar and the buffer held at
            // least two bytes.
            ushort? usnValue = Value as ushort?;
            return (usnValue != null ? usnValue.Value : usnDefault);
        }

        /// <summary>
        /// Represents a signed rational type
        /// </summary>
        public class Rational
        {
            /// <summary>
            /// Public mutable fields; both stay 0 when the buffer is too short.
            /// </summary>
            public int Denominator;

            public int Numerator;

            public Rational(byte[] data)
                : this(data, 0)
            {
            }

            /// <summary>
            /// Reads the numerator at ofs and the denominator at ofs + 4 in the machine's byte
            /// order; buffers shorter than ofs + 8 leave 0/0.
            /// </summary>
            public Rational(byte[] data, int ofs)
            {
                Denominator = 0;
                Numerator = 0;
                if (data.Length >= ofs + 8)
                {
                    Numerator = BitConverter.ToInt32(data, ofs);
                    Denominator = BitConverter.ToInt32(data, ofs + 4);
                }
            }

            public override string ToString()
            {
                // A zero denominator prints "N/A" instead of the infinity or NaN the division
                // would give; 1/3 prints "0.33" and -1/3 prints "-0.33".
                if (Denominator == 0)
                {
                    return "N/A";
                }
                else
                {
                    return string.Format("{0:F2}", Numerator * 1d / Denominator);
                }
            }
        }

        /// <summary>
        /// Represents an unsigned rational type
        /// </summary>
        public class URational
        {
            public uint Denominator;
            public uint Numerator;

            public URational(byte[] data)
                : this(data, 0)
            {
            }
            /// <summary>
            /// Same layout as Rational but unsigned, so values above int.MaxValue keep their
            /// magnitude.
            /// </summary>
            public URational(byte[] data, int ofs)
            {
                Denominator = 0;
                Numerator = 0;
                if (data.Length >= ofs + 8)
                {
                    Numerator = BitConverter.ToUInt32(data, ofs);
                    Denominator = BitConverter.ToUInt32(data, ofs + 4);
                }
            }

            public override string ToString()
            {
                // 0/0 from a short buffer and any n/0 print "N/A"; 1/125 prints "0.01".
                if (Denominator == 0)
                {
                    return "N/A";
                }
                else
                {
                    return string.Format("{0:F2}", Numerator * 1d / Denominator);
                }
            }
        }
    }
}
