using System;
using System.Text;

namespace WelmeLio.Core.Extensions
{
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// Upper-case hex, with the separator between every intGroupSize bytes, e.g. (2, '-') gives "0A1B-2C3D".
        /// </summary>
        public static string HexEncode(this byte[] abSource, int intGroupSize, char chSeparator)
        {
            StringBuilder sbRet = new StringBuilder(abSource.Length * 3);

            for (int intIndex = 0; intIndex < abSource.Length; intIndex++)
            {
                if (intIndex > 0 && intGroupSize > 0 && intIndex % intGroupSize == 0)
                    sbRet.Append(chSeparator);

                sbRet.Append(abSource[intIndex].ToString("X2"));
            }
            return sbRet.ToString();
        }

        /// <summary>
        /// Reads pairs of hex digits; any other character (such as a group separator) is skipped.
        /// </summary>
        public static byte[] HexDecode(this string strSource)
        {
            StringBuilder sbDigits = new StringBuilder(strSource.Length);

            foreach (char chCurrent in strSource)
            {
                if (Uri.IsHexDigit(chCurrent))
                    sbDigits.Append(chCurrent);
            }

            byte[] abRet = new byte[sbDigits.Length / 2];
            for (int intIndex = 0; intIndex < abRet.Length; intIndex++)
                abRet[intIndex] = Convert.ToByte(sbDigits.ToString(intIndex * 2, 2), 16);

            return abRet;
        }

        /// <summary>
        /// Compares intLength bytes of abSource from intSourceStart with abOther from intOtherStart:
        /// 0 when equal, otherwise the difference of the first unequal bytes. Running past either end counts as unequal.
        /// </summary>
        public static int CompareBytes(this byte[] abSource, byte[] abOther, int intSourceStart, int intOtherStart, int intLength)
        {
            for (int intIndex = 0; intIndex < intLength; intIndex++)
            {
                int intSource = intSourceStart + intIndex;
                int intOther = intOtherStart + intIndex;

                if (intSource >= abSource.Length || intOther >= abOther.Length)
                    return intSource >= abSource.Length ? -1 : 1;

                int intDiff = abSource[intSource] - abOther[intOther];
                if (intDiff != 0)
                    return intDiff;
            }
            return 0;
        }
    }
}
