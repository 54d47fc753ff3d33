/*
 * Breaks text at whitespace other than CR and LF, because the base classes treat those as line
 * ends before IsBreak is checked. With returnBreakChar set, each space or tab is yielded as its
 * own piece.
 */
namespace WelmeLio.Core.Text.Splitter.Parsed
{
    public class TextSplitterSpace : TextSplitterBreak
    {
        public TextSplitterSpace()
            : base(false, false)
        {
        }

        public TextSplitterSpace(bool returnBreakChar, bool returnEmpty)
            : base(returnBreakChar, returnEmpty)
        {
        }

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
