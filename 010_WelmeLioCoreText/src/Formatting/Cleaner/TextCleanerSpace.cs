/*
 * Drops all whitespace through TextCleaner.CleanText and puts the optional center text, empty by
 * default, once between non-blank runs, so "a  b" with "-" gives "a-b".
 */
using System;

namespace WelmeLio.Core.Text.Formatting.Cleaner
{
    public class TextCleanerSpace : TextCleaner
    {
        private readonly string _centerSpace = string.Empty;

        public TextCleanerSpace()
        {
        }

        public TextCleanerSpace(string centerSpace)
        {
            _centerSpace = centerSpace;
        }

        public override string CenterSpace => _centerSpace;

        protected override bool IsIncluded(char charTest)
            => !char.IsWhiteSpace(charTest);
    }
}
