/*
 * Keeps only letters and digits through TextCleaner.CleanText and joins the kept runs with the
 * optional center text, so "hi, there!" with "_" gives "hi_there".
 */
namespace WelmeLio.Core.Text.Formatting.Cleaner
{
    public class TextCleanerWord : TextCleaner
    {
        private readonly string _centerSpace = string.Empty;

        public TextCleanerWord()
        {
        }

        public TextCleanerWord(string centerSpace)
        {
            _centerSpace = centerSpace;
        }

        public override string CenterSpace => _centerSpace;

        protected override bool IsIncluded(char charTest)
            => char.IsLetterOrDigit(charTest);
    }
}
