/*
 * Splits text into words at every character that is not a letter or digit, so punctuation also
 * ends a word.
 */
using System.Globalization;


namespace WelmeLio.Core.Text.Parsing.Splitter.Parsed
{
    public class TextSplitterWord : TextSplitterBreak
    {
        public TextSplitterWord() :
            base(false, false)
        { }

        public TextSplitterWord(bool returnBreakChar, bool returnEmpty) :
            base(returnBreakChar, returnEmpty)
        { }

        protected override bool IsBreak(char charTest)
        {
            return !char.IsLetterOrDigit(charTest);
        }

        /// <summary>
        /// When break characters are requested, space separators are left out but punctuation is
        /// returned. A tab falls in the Control category, so it is returned too.
        /// </summary>
        protected override bool ReturnBreak(char charTest)
        {
            if (ReturnBreakChar)
            {
                return (char.GetUnicodeCategory(charTest) != UnicodeCategory.SpaceSeparator);
            }
            return false;
        }
    }
}
