using System;
using System.Text;
using WelmeLio.Core.Text.Common;

namespace WelmeLio.Core.Text.Common
{
    /// <summary> String manipulation to help format output and support the regex workflow engines </summary>
    public static class Format
    {
        /// <summary>Take a byte and turn it into a HH hex string, or 'C' where C is the letter</summary>
        public static string ByteToString(byte bOut)
        {
            // Bytes below 32 are control characters and print as two hex digits; all others print
            // as the quoted character.
            if (bOut < 32)
                return bOut.ToString("X2");
            else
                return "'" + ((char)bOut) + "'";
        }
        /// <summary>Format the string as a "Block" - with words in a column</summary>
        /// <param name="strInput">Input string to reformat</param>
        /// <param name="intLineWidth">Preferred max length for each line</param>
        /// <param name="bRemoveSpace">Should leading and trailing space be removed from each line?</param>
        public static string ReformatBlock(this string strInput, int intLineWidth, bool bRemoveSpace)
        {
            // Null or empty input gives an empty string, as in every helper here.
            if (string.IsNullOrEmpty(strInput))
                return string.Empty;

            StringBuilder sbTemp = new StringBuilder(strInput.Length);

            int intPos = 0;

            foreach (char cVal in strInput)
            {
                // should we trim the left hand side of each line?
                switch (cVal)
                {
                    // Existing line breaks are dropped so only this method decides where lines
                    // end.
                    case '\n':
                    case '\r':
                        break;
                    case '\t':
                    case ' ':
                        if (bRemoveSpace && intPos == 0)
                        {
                            break;
                        }
                        sbTemp.Append(cVal);
                        intPos++;
                        break;
                    default:
                        sbTemp.Append(cVal);
                        intPos++;
                        break;
                }
                // Lines break on character count, not at word boundaries, so a word can be split;
                // a width of 0 or less breaks after every character.
                if (intPos >= intLineWidth)
                {
                    sbTemp.Append(Environment.NewLine);
                    intPos = 0;
                }
            }

            return sbTemp.ToString();
        }
        /// <summary>adds spaces to the front of capital letters</summary>
        public static string AddSpaces(this string strInput)
        {
            if (string.IsNullOrEmpty(strInput))
                return string.Empty;

            StringBuilder sbTemp = new StringBuilder(strInput.Length);

            // Starts true so the first capital gets no leading space.
            bool bLastWasSpace = true;
            for (int i = 0; i < strInput.Length; ++i)
            {
                char cTemp = strInput[i];
                // Underscores become spaces and suppress a space before a following capital, e.g.
                // "My_Name" gives "My Name".
                if (cTemp == '_')
                {
                    sbTemp.Append(' ');
                    bLastWasSpace = true;
                }
                else
                {
                    if (Char.IsUpper(cTemp))
                    {
                        if (!bLastWasSpace) sbTemp.Append(' ');
                        bLastWasSpace = true;
                    }
                    else
                    {
                        // Digits and symbols also count as a break, so "A1B" gives "A1B" without
                        // spaces.
                        bLastWasSpace = !Char.IsLetter(cTemp);
                    }
                    sbTemp.Append(cTemp);
                }
            }

            return sbTemp.ToString();
        }

        /// <summary> Clase Case formatting eg "man/woman/co-something/white black it's/a bonsai."</summary>
        /// <remarks>CaNbeRriGHT -> Canberright</remarks>
        /// <remarks>VampireWeekend -> Vampireweekend</remarks>
        /// <remarks>black is-abo_noMe is black -> Black Is-Abono Me Is Black</remarks>
        /// <param name="strInput">Inpt string</param>
        public static string CaseTitle(this string strInput)
        {
            if (string.IsNullOrEmpty(strInput))
                return string.Empty;

            StringBuilder sbTemp = new StringBuilder(strInput);

            bool bCanCapitalise = true;
            for (int i = 0; i < sbTemp.Length; ++i)
            {
                char cTemp = sbTemp[i];
                // Apostrophes count as part of a word so "it's" does not become "It'S".
                if (!char.IsLetterOrDigit(cTemp) && cTemp != '\'')
                {
                    bCanCapitalise = true;
                }
                else if (bCanCapitalise)
                {
                    // The first letter or digit of each word is upper-cased and the rest are
                    // lowered, so mixed case inside words is lost.
                    sbTemp[i] = char.ToUpper(cTemp);
                    bCanCapitalise = false;
                }
                else
                {
                    sbTemp[i] = char.ToLower(cTemp);
                }
            }
            return sbTemp.ToString();
        }

        /// <summary> Capital Case formatting</summary>
        /// <remarks>CaNbeRriGHT -> CaNbeRriGHT</remarks>
        /// <remarks>VampireWeekend -> VampireWeekend</remarks>
        /// <remarks>black is-abo_noMe is black -> Black Is-Abo_noMe Is Black</remarks>
        /// <param name="strInput">Input string</param>
        /// <returns>New formatted string</returns>
        public static string CaseCapitalise(this string strInput)
        {
            if (string.IsNullOrEmpty(strInput))
                return string.Empty;

            StringBuilder sbTemp = new StringBuilder(strInput);

            bool bCanCapitalise = true;
            for (int i = 0; i < sbTemp.Length; ++i)
            {
                char cTemp = sbTemp[i];
                if (!char.IsLetterOrDigit(cTemp) && cTemp != '\'')
                {
                    bCanCapitalise = true;
                }
                else if (bCanCapitalise)
                {
                    // Only the first character of a word changes; the rest keep their case.
                    sbTemp[i] = char.ToUpper(cTemp);
                    bCanCapitalise = false;
                }
            }
            return sbTemp.ToString();
        }

        /// <summary>Sentence Case formatting</summary>
        /// <remarks>CaNbeRriGHT -> Canberright</remarks>
        /// <remarks>VampireWeekend -> Vampireweekend</remarks>
        /// <remarks>black is-abo_noMe is black -> Black is-abo_noMe is black</remarks>
        /// <param name="strInput">Input string</param>
        /// <returns>New formatted string</returns>
        public static string CaseSentence(this string strInput)
        {
            if (string.IsNullOrEmpty(strInput))
                return string.Empty;

            StringBuilder sbTemp = new StringBuilder(strInput);

            bool bCanCapitalise = true;
            for (int i = 0; i < sbTemp.Length; ++i)
            {
                char cTemp = sbTemp[i];
                // Only a full stop starts a new sentence; other characters, including '!' and '?',
                // do not.
                if (cTemp == '.')
                {
                    bCanCapitalise = true;
                }
                else if (char.IsLetter(cTemp))
                {
                    if (bCanCapitalise)
                    {
                        sbTemp[i] = char.ToUpper(cTemp);
                        bCanCapitalise = false;
                    }
                    else
                    {
                        sbTemp[i] = char.ToLower(cTemp);
                    }
                }
            }
            return sbTemp.ToString();
        }
        /// <summary>Indent a block - add a tab after each \n</summary>
        /// <param name="strInput">Input block to Indent</param>
        /// <returns>Indented string</returns>        
        public static string BlockIndent(this string strInput)
        {
            if (string.IsNullOrEmpty(strInput))
                return string.Empty;

            StringBuilder sbTemp = new StringBuilder();
            bool bShouldIndent = true;
            for (int i = 0; i < strInput.Length; ++i)
            {
                // Each line break re-arms the indent, so "\r\n" gets a single tab and empty lines
                // get none.
                if (strInput[i] == '\r' || strInput[i] == '\n')
                    bShouldIndent = true;
                else
                    if (bShouldIndent)
                    {
                        sbTemp.Append('\t');
                        bShouldIndent = false;
                    }
                sbTemp.Append(strInput[i]);
            }
            return sbTemp.ToString();
        }

        /// <summary>Outdent a block - remove a tab after each \n</summary>
        /// <param name="strInput">Input block to Indent</param>
        /// <returns>Indented string</returns>        
        public static string BlockOutdent(this string strInput)
        {
            if (string.IsNullOrEmpty(strInput))
                return string.Empty;

            StringBuilder sbTemp = new StringBuilder();
            int intPos = 0;
            for (int i = 0; i < strInput.Length; ++i)
            {
                intPos++;
                if (strInput[i] == '\r' || strInput[i] == '\n')
                    intPos = 0;
                if (strInput[i] == '\t')
                {
                    // intPos is 1 for the first character of a line, so a tab there is removed and
                    // tabs elsewhere are kept.
                    if (intPos > 1)
                        sbTemp.Append('\t');
                }
                else
                    sbTemp.Append(strInput[i]);
            }
            return sbTemp.ToString();
        }
        /// <summary> Extract a string from the give access start position, between whitespace,
        /// absent extra characters</summary>
        public static string ExtractWord(this string strInput, int nStartPos, char[] acExtras)
        {
            // Uses the same extra characters on both sides of the word.
            return ExtractWord(strInput, nStartPos, acExtras, acExtras);
        }
        /// <summary> Extract a string from the give access start position, 
        /// absense post- and pre-extra characters</summary>
        public static string ExtractWord(this string strInput, int nStartPos, char[] acPreExtras, char[] acPostExtras)
        {
            if (string.IsNullOrEmpty(strInput) || nStartPos < 0)
                return string.Empty;

            char cTemp;
            int nLeftPos = nStartPos;
            int nRightPos = Math.Min(strInput.Length, nStartPos);

            // Clamp the left read position to the end of the string
            nLeftPos = Math.Min(strInput.Length - 1, nLeftPos);

            for (; nLeftPos >= 0; nLeftPos--)
            {
                cTemp = strInput[nLeftPos];
                if (!char.IsLetterOrDigit(cTemp) && Array.IndexOf(acPreExtras, cTemp) == -1)
                {
                    // The scan stops on a separator, so the start moves one step right back onto
                    // the word.
                    nLeftPos++;
                    break;
                }
            }

            // Covers the scan reaching -1 when the word runs to the start of the string.
            nLeftPos = Math.Max(0, nLeftPos);

            for (; nRightPos < strInput.Length; nRightPos++)
            {
                cTemp = strInput[nRightPos];
                if (!char.IsLetterOrDigit(cTemp) && Array.IndexOf(acPostExtras, cTemp) == -1)
                    break;
            }
            // A start on a separator gives an empty result instead of a negative length.
            nRightPos = Math.Max(nLeftPos, nRightPos);

            return strInput.Substring(nLeftPos, nRightPos - nLeftPos);
        }
    }
}
