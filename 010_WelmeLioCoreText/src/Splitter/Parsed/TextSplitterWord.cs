/*
 * Breaks text at every character that is not a letter or digit, so punctuation, spaces and symbols
 * all end a word.
 */
using System.Globalization;

// http://csharphelper.com/blog/2014/08/split-a-string-into-separate-words-in-c/
// http://www.codeproject.com/Questions/123459/Splitting-a-string-by-CR-LF

namespace WelmeLio.Core.Text.Splitter.Parsed
{
    public class TextSplitterWord : TextSplitterBreak
    {
        public TextSplitterWord()
            : base(false, false)
        {
        }

        public TextSplitterWord(bool returnBreakChar, bool returnEmpty)
            : base(returnBreakChar, returnEmpty)
        {
        }

        protected override bool IsBreak(char charTest)
        {
            return !char.IsLetterOrDigit(charTest);
        }

        protected override bool ReturnBreak(char charTest)
        {
            if (!ReturnBreakChar)
            {
                return false;
            }

            // Even when break characters are returned, characters in the space separator category,
            // such as the plain space, are dropped, so "hi, there" gives "hi", ",", "there", null.
            UnicodeCategory cat = char.GetUnicodeCategory(charTest);

            return cat != UnicodeCategory.SpaceSeparator;
        }
    }
}
