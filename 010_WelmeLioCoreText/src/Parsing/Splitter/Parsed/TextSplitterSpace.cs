/*
 * Splits text at whitespace characters; CR and LF are handled as line breaks by the base class
 * before IsBreak is asked.
 */
namespace WelmeLio.Core.Text.Parsing.Splitter.Parsed
{
    public class TextSplitterSpace : TextSplitterBreak
    {
        public TextSplitterSpace() :
            base(false, false)
        { }

        public TextSplitterSpace(bool returnBreakChar, bool returnEmpty) :
            base(returnBreakChar, returnEmpty)
        { }

        protected override bool IsBreak(char charTest)
        {
            return char.IsWhiteSpace(charTest);
        }

        protected override bool ReturnBreak(char charTest)
        {
            return ReturnBreakChar;
        }
    }

}
