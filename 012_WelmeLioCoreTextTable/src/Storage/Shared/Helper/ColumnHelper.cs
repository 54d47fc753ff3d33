/*
 * Cleans column name text by dropping null characters, turning each run of CR and LF into a single
 * LF, and stopping once the result reaches 256 characters minus a caller-given reserve. The two
 * methods differ only in how other whitespace is handled: collapsed to one space between words, or
 * turned into one space per character.
 */
namespace WelmeLio.Core.TextTable.Storage.Shared.Helper
{
    using WelmeLio.Core.Text.Extensions;
    using System.Text;

    public static class ColumnHelper
    {
        private const int c_intMaxNameLength = 256;
        private static readonly char[] c_newLineChars = { '\r', '\n' };

        /// <summary>
        /// Helper that collapses runs of whitespace into a single space and line breaks into a single new line
        /// </summary>
        public static string CleanName(string strSource, int intExtraSpace)
        {
            if (string.IsNullOrEmpty(strSource))
                return string.Empty;

            var stbName = new StringBuilder();
            char ch;
            var blnInWhitespace = false;
            // Copying stops once the builder length reaches the clip; e.g. intExtraSpace 6 stops
            // it at 250 characters.
            for (int i = 0, intClip = c_intMaxNameLength - intExtraSpace;
                 i < strSource.Length && stbName.Length < intClip;
                 i++)
            {
                ch = strSource[i];
                switch (ch)
                {
                    case '\0': // Skip Null
                        break;

                    case '\n':
                    case '\r':
                        // Only an LF is ever appended, and it is skipped when the last kept
                        // character is already a line break, so CRLF or blank lines become one LF.
                        if (!stbName.EndsWithAny(c_newLineChars))
                            stbName.Append('\n');
                        break;

                    default:
                        // Whitespace only raises a flag, and one space is written before the next
                        // visible character; leading and trailing whitespace are dropped, and 'a
                        // \t b' gives 'a b'.
                        if (char.IsWhiteSpace(ch))
                            blnInWhitespace = true;
                        else
                        {
                            if (blnInWhitespace && stbName.Length > 0)
                                stbName.Append(' ');
                            stbName.Append(ch);
                            blnInWhitespace = false;
                        }
                        break;
                }
            }
            return stbName.ToString();
        }

        /// <summary>
        /// Helper that replaces each whitespace character with a space and line breaks with a single new line
        /// </summary>
        public static string CleanNameSpace(string strSource, int intExtraSpace = 0)
        {
            if (string.IsNullOrEmpty(strSource))
                return string.Empty;

            var stbName = new StringBuilder();
            char ch;
            for (int i = 0, intClip = c_intMaxNameLength - intExtraSpace;
                 i < strSource.Length && stbName.Length < intClip;
                 i++)
            {
                ch = strSource[i];
                switch (ch)
                {
                    case '\0': // Skip Null
                        break;

                    case '\n':
                    case '\r':
                        if (!stbName.EndsWithAny(c_newLineChars))
                            stbName.Append('\n');
                        break;

                    default:
                        // Each whitespace character becomes its own space with no collapsing, so
                        // two tabs give two spaces and leading or trailing spaces remain.
                        if (char.IsWhiteSpace(ch))
                            stbName.Append(' ');
                        else
                            stbName.Append(ch);
                        break;
                }
            }
            return stbName.ToString();
        }
    }
}
