/*
 * Offers string extensions for tidying whitespace, changing case, indenting, reflowing and
 * counting text. CleanText and CleanMultiLine rebuild text from TextSplitterSpace sections, and
 * the multi-line form treats null sections as line-break markers. CaseCamel, CasePascal, CaseSnake
 * and CaseKebab all go through JoinCaseWords, which takes its words from SplitCaseWords and the
 * IsCaseWordBoundary test. CaseTitle and CaseCapitalise share the break test built by
 * MakeWordBreakFilter, and none of the methods keep state between calls.
 */
using WelmeLio.Core.Text.Parsing.Splitter.Parsed;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace WelmeLio.Core.Text.Extensions
{
    public static class Format
    {
        /// <summary>
        /// Converts a byte into something we can tell a human.
        /// </summary>
        /// <param name="bOut">Byte we want to read.</param>
        /// <returns></returns>
        public static string ByteToString(byte bOut)
            => bOut >= ' ' ? $"'{(char)bOut}'" : bOut.ToString("X2");

        /// <summary>
        /// Whitespace-only input counts as empty too, so "  " gives null.
        /// </summary>
        public static string NullIfEmpty(this string source)
            => !string.IsNullOrWhiteSpace(source) ? source : null;

        public static string CleanText(this string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            var sbText = new StringBuilder();
            var split = new TextSplitterSpace();

            // Null sections are skipped, and the joining space is added only between the sections
            // that are kept.
            foreach (var section in split.Split(source))
            {
                if (section is not null)
                {
                    if (sbText.Length > 0)
                    {
                        sbText.Append(' ');
                    }

                    sbText.Append(section);
                }
            }

            return sbText.ToString();
        }

        public static string CleanMultiLine(this string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            var sbText = new StringBuilder();
            var split = new TextSplitterSpace();
            int lineLength = 0;
            // Set by a null section and cleared by the next real one, so a run of nulls becomes a
            // single line break and trailing nulls add none. A leading null does put a line break
            // at the very start of the result.
            bool tripped = false;

            foreach (var section in split.Split(source))
            {
                if (section is null)
                {
                    tripped = true;
                    continue;
                }

                if (tripped)
                {
                    tripped = false;
                    sbText.Append(Environment.NewLine);
                    lineLength = 0;
                }

                if (lineLength > 0)
                {
                    sbText.Append(' ');
                }

                sbText.Append(section);
                // Only ever tested against zero, so it just tells whether the current line already
                // holds a section that needs a space before the next one.
                lineLength += section.Length;
            }

            return sbText.ToString();
        }

        /// <summary>
        /// Removes  any non letter character from the beginning or end of the string.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string TrimNonLetters(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            // Strips leading and trailing characters outside a to z, so "12abc!!" gives "abc" and
            // a string with no such letters gives an empty string. Letters outside that range,
            // such as é, count as non-letters and are trimmed too.
            var rgxClean = new Regex(@"(^[^a-z]+)|([^a-z]+$)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

            return rgxClean.Replace(source, string.Empty);
        }

        /// <summary>
        /// Adds spaces to CamelCase words.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string AddSpace(this string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            var sbOut = new StringBuilder(source.Length);
            char charTest;
            // Starting as tripped means a leading capital gets no space. A space goes in only when
            // a capital follows a lowercase letter, so "myHTTPServer" gives "my HTTPServer", and a
            // digit in between suppresses it, so "a1B" stays "a1B".
            bool boundaryTripped = true;

            for (int nPos = 0; nPos < source.Length; nPos++)
            {
                charTest = source[nPos];

                if (charTest is '_')
                {
                    // An underscore is replaced by a space and counts as a boundary, so "my_Value"
                    // gives "my Value" with no doubled space.
                    sbOut.Append(' ');
                    boundaryTripped = true;
                }
                else
                {
                    if (char.IsUpper(charTest))
                    {
                        if (!boundaryTripped)
                        {
                            sbOut.Append(' ');
                        }

                        boundaryTripped = true;
                    }
                    else
                    {
                        boundaryTripped = !char.IsLetter(charTest);
                    }

                    sbOut.Append(charTest);
                }
            }

            return sbOut.ToString();
        }

        public static string RemoveSpace(this string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            // \s also matches tabs and line breaks, so all whitespace is removed, not only spaces.
            Regex reTrim = new Regex(@"\s+", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            return reTrim.Replace(source, string.Empty);
        }

        /// <summary>
        /// Existing line breaks are dropped and a break goes in after every intLineWidth kept
        /// characters, even mid-word. With bRemoveSpace set, spaces and tabs that would start a
        /// line are dropped rather than counted.
        /// </summary>
        public static string ReformatBlock(this string source, int intLineWidth, bool bRemoveSpace)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            var sbOut = new StringBuilder(source.Length);
            int intCurLineLen = 0;

            foreach (char charCur in source)
            {
                switch (charCur)
                {
                    case ' ':
                    case '\t':
                        // Leading spaces are dropped only at the start of each output line.
                        // Because incoming line breaks are discarded, such a line start only
                        // follows a break this method inserted, or the beginning of the text.
                        if (bRemoveSpace && intCurLineLen == 0)
                        {
                            break;
                        }

                        sbOut.Append(charCur);
                        intCurLineLen++;
                        break;

                    case '\r':
                    case '\n':
                        break;

                    default:
                        sbOut.Append(charCur);
                        intCurLineLen++;
                        break;
                }

                // The width test runs after every input character, so a full line gets its break
                // at once: "abcd" with width 2 gives "ab", a break, "cd", then a break. A width of
                // zero or less puts a break after every input character.
                if (intCurLineLen >= intLineWidth)
                {
                    sbOut.Append(Environment.NewLine);
                    intCurLineLen = 0;
                }
            }

            return sbOut.ToString();
        }

        /// <summary>
        /// Runs the same steps as AddSpace, so both give the same output for any input.
        /// </summary>
        public static string AddSpaces(this string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            var sbOut = new StringBuilder(source.Length);
            bool bFirst = true;

            foreach (char charSource in source)
            {
                if (charSource is '_')
                {
                    sbOut.Append(' ');
                    bFirst = true;
                }
                else
                {
                    if (char.IsUpper(charSource))
                    {
                        if (!bFirst)
                        {
                            sbOut.Append(' ');
                        }
                        bFirst = true;
                    }
                    else
                    {
                        bFirst = !char.IsLetter(charSource);
                    }

                    sbOut.Append(charSource);
                }
            }

            return sbOut.ToString();
        }

        /// <summary>
        /// The apostrophe is excluded from breaks, so "o'neil smith" gives "O'neil Smith" rather
        /// than "O'Neil Smith".
        /// </summary>
        public static string CaseTitle(this string source)
            => CaseTitle(source, ['\'']);

        /// <summary>
        /// Punctuation, whitespace and separators mark word breaks unless they are listed in
        /// acCaseExceptions. The first character after a break is uppercased and the rest are
        /// lowercased, so "jean-LUC" gives "Jean-Luc", and break characters are copied unchanged.
        /// </summary>
        public static string CaseTitle(this string source, char[] acCaseExceptions)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            var sbOut = new StringBuilder();
            bool boundaryTripped = true;
            var fnBreak = MakeWordBreakFilter(acCaseExceptions);

            for (var nPos = 0; nPos < source.Length; nPos++)
            {
                var charSource = source[nPos];

                if (fnBreak(charSource))
                {
                    boundaryTripped = true;
                }
                else if (boundaryTripped)
                {
                    charSource = char.ToUpper(charSource);
                    boundaryTripped = false;
                }
                else
                {
                    charSource = char.ToLower(charSource);
                }

                sbOut.Append(charSource);
            }

            return sbOut.ToString();
        }

        public static string CaseCapitalise(this string source)
            => CaseCapitalise(source, ['\'']);

        /// <summary>
        /// Works like CaseTitle, but characters after the first in a word keep their case, so
        /// "mcDONALD" gives "McDONALD".
        /// </summary>
        public static string CaseCapitalise(this string source, char[] acCaseExceptions)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            var sbOut = new StringBuilder();
            bool boundaryTripped = true;
            var fnBreak = MakeWordBreakFilter(acCaseExceptions);

            for (var nPos = 0; nPos < source.Length; nPos++)
            {
                var charSource = source[nPos];

                if (fnBreak(charSource))
                {
                    boundaryTripped = true;
                }
                else if (boundaryTripped)
                {
                    charSource = char.ToUpper(charSource);
                    boundaryTripped = false;
                }

                sbOut.Append(charSource);
            }

            return sbOut.ToString();
        }

        public static string CaseSentence(this string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            var sbOut = new StringBuilder();
            bool boundaryTripped = true;

            for (var nPos = 0; nPos < source.Length; nPos++)
            {
                var charSource = source[nPos];

                // Only a full stop starts a new sentence, so text after "?" or "!" is not
                // capitalised.
                if (charSource is '.')
                {
                    boundaryTripped = true;
                }
                else if (!char.IsWhiteSpace(charSource) && !char.IsSeparator(charSource))
                {
                    if (boundaryTripped)
                    {
                        charSource = char.ToUpper(charSource);
                        boundaryTripped = false;
                    }
                    else
                    {
                        charSource = char.ToLower(charSource);
                    }
                }
                sbOut.Append(charSource);
            }

            return sbOut.ToString();
        }

        public static string CaseCamel(this string source)
            => JoinCaseWords(source, true, null);

        public static string CasePascal(this string source)
            => JoinCaseWords(source, false, null);

        /// <summary>
        /// Snake and kebab lowercase every word and join them with their separator. Camel
        /// lowercases only the first word, and Pascal capitalises all of them, with nothing between
        /// words.
        /// </summary>
        public static string CaseSnake(this string source)
            => JoinCaseWords(source, true, '_');

        public static string CaseKebab(this string source)
            => JoinCaseWords(source, true, '-');

        public static string CaseInvert(this string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            var sbOut = new StringBuilder(source.Length);

            foreach (var charSource in source)
            {
                var charTestSplit = charSource;

                // Only characters that have case are flipped, and digits and symbols pass through,
                // so "aB1" gives "Ab1".
                if (char.IsUpper(charTestSplit))
                {
                    charTestSplit = char.ToLower(charTestSplit);
                }
                else if (char.IsLower(charTestSplit))
                {
                    charTestSplit = char.ToUpper(charTestSplit);
                }

                sbOut.Append(charTestSplit);

            }

            return sbOut.ToString();
        }

        public static string BlockIndent(this string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            var sbOut = new StringBuilder();
            var bSol = true;

            // Each line gets one tab before its first character that is not CR or LF, so blank
            // lines stay empty: "a\r\n\r\nb" gets a tab before "a" and before "b" only.
            for (var nPos = 0; nPos < source.Length; nPos++)
            {
                if (source[nPos] == '\r' || source[nPos] is '\n')
                {
                    bSol = true;
                }
                else if (bSol)
                {
                    sbOut.Append('\t');
                    bSol = false;
                }

                sbOut.Append(source[nPos]);
            }

            return sbOut.ToString();
        }

        public static string BlockOutdent(this string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            var sbOut = new StringBuilder();
            int nLineLength = 0;

            for (int nPos = 0; nPos < source.Length; nPos++)
            {
                // The counter is bumped before the line-break test and reset to zero on a break,
                // so the first character of each line sees 1.
                nLineLength++;

                if (source[nPos] == '\r' || source[nPos] is '\n')
                {
                    nLineLength = 0;
                }

                if (source[nPos] is '\t')
                {
                    // A tab is dropped only when it is the first character of its line, so exactly
                    // one leading tab comes off: "\t\tx\n\ty" becomes "\tx\ny".
                    if (nLineLength > 1)

                    {
                        sbOut.Append('\t');
                    }
                }
                else
                {
                    sbOut.Append(source[nPos]);
                }
            }

            return sbOut.ToString();
        }

        /// <summary>
        /// Counts the number of words in a body of text.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static int WordCount(this string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return 0;
            }

            int wordCount = 0;
            bool boundaryTripped = true;

            foreach (var charSource in source)
            {
                // Counts each change from whitespace or separator into any other character, so
                // punctuation standing alone counts as a word: "a - b" gives 3.
                if (char.IsWhiteSpace(charSource) || char.IsSeparator(charSource))
                {
                    boundaryTripped = true;
                }
                else if (boundaryTripped)
                {
                    wordCount++;
                    boundaryTripped = false;
                }
            }

            return wordCount;
        }

        public static int CharacterCount(this string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return 0;
            }

            int charCount = 0;

            for (int nPos = 0; nPos < source.Length; nPos++)
            {
                // Only letters and digits are counted, not spaces or punctuation.
                if (char.IsLetterOrDigit(source[nPos]))
                {
                    charCount++;
                }
            }

            return charCount;
        }

        /// <summary>
        /// "XMLHttpRequest" splits into XML, Http and Request, giving "xmlHttpRequest" for camel,
        /// "XmlHttpRequest" for Pascal and "xml_http_request" for snake. The separator goes only
        /// between words.
        /// </summary>
        private static string JoinCaseWords(string source, bool bFirstLower, char? cSeparator)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            var sbResult = new StringBuilder(source.Length);
            bool first = true;
            bool transform = false;

            foreach (var strWord in SplitCaseWords(source))
            {
                if (cSeparator.HasValue)
                {
                    if (transform)
                    {
                        sbResult.Append(cSeparator.Value);

                    }

                    AppendWordLower(sbResult, strWord);
                }
                else if (first && bFirstLower)
                {
                    AppendWordLower(sbResult, strWord);
                }
                else
                {
                    AppendWordCapitalised(sbResult, strWord);
                }

                first = false;
                transform = true;
            }

            // When no word was found, as for "--", the input is returned unchanged rather than as
            // an empty string.
            return transform ? sbResult.ToString() : source;
        }

        private static void AppendWordLower(StringBuilder sbResult, string strWord)
        {
            for (int nPos = 0; nPos < strWord.Length; nPos++)
            {
                sbResult.Append(char.ToLower(strWord[nPos]));
            }
        }

        private static void AppendWordCapitalised(StringBuilder sbResult, string strWord)
        {
            // Indexes the first character without a length check, relying on SplitCaseWords
            // yielding only non-empty words.
            sbResult.Append(char.ToUpper(strWord[0]));

            for (int nPos = 1; nPos < strWord.Length; nPos++)
            {
                sbResult.Append(char.ToLower(strWord[nPos]));
            }
        }

        private static IEnumerable<string> SplitCaseWords(string source)
        {
            var sbWord = new StringBuilder();

            for (int nLetter = 0; nLetter < source.Length; nLetter++)
            {
                var cTest = source[nLetter];

                // Apostrophes are dropped without ending the word, so "don't stop" gives "dont"
                // and "stop". Every other character that is not a letter or digit ends the current
                // word.
                if (cTest is '\'')
                {
                    continue;
                }

                if (!char.IsLetterOrDigit(cTest))
                {
                    if (sbWord.Length > 0)
                    {
                        yield return sbWord.ToString();
                        sbWord.Length = 0;
                    }

                    continue;
                }

                // The buffer is non-empty here, so nLetter is at least 1 and IsCaseWordBoundary
                // always has a previous character to read.
                if (sbWord.Length > 0 && IsCaseWordBoundary(source, nLetter))
                {
                    yield return sbWord.ToString();
                    sbWord.Length = 0;
                }

                sbWord.Append(cTest);
            }

            if (sbWord.Length > 0)
            {
                yield return sbWord.ToString();
            }
        }

        private static bool IsCaseWordBoundary(string source, int nIndex)
        {
            var current = source[nIndex];
            var previous = source[nIndex - 1];

            // A capital after an apostrophe never starts a new word, so "O'Neil" stays one word,
            // "ONeil", once SplitCaseWords drops the apostrophe.
            if (previous is '\'')
            {
                return false;
            }

            if (!char.IsUpper(current))
            {
                return false;
            }

            if (!char.IsLetterOrDigit(previous))
            {
                return false;
            }

            // A capital after a lowercase letter or a digit starts a word, so "fooBar" and
            // "v2Beta" split before the B.
            if (!char.IsUpper(previous))
            {
                return true;
            }

            // Within a run of capitals, a new word starts only at the capital followed by a
            // lowercase letter, so "XMLHttp" splits before the H and not between the capitals of
            // XML.
            var upper = nIndex + 1;

            return upper < source.Length && char.IsLower(source[upper]);
        }

        private static Predicate<char> MakeWordBreakFilter(char[] acCaseExceptions)
        {
            // A null or empty exception list means every punctuation, whitespace or separator
            // character breaks a word.
            if (acCaseExceptions is null || acCaseExceptions.Length is 0)
            {
                return charTest => char.IsPunctuation(charTest) || char.IsWhiteSpace(charTest) || char.IsSeparator(charTest);
            }

            return charTest => (char.IsPunctuation(charTest) || char.IsWhiteSpace(charTest) || char.IsSeparator(charTest))
                && Array.IndexOf(acCaseExceptions, charTest) is -1;
        }
    }
}
