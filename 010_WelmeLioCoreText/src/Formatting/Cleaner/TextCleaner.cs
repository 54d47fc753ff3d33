using System.IO;
using System.Text;

namespace WelmeLio.Core.Text.Formatting.Cleaner
{
    /// <summary>
    /// Removes unwanted characters from a string.
    /// </summary>
    public abstract class TextCleaner
    {
        /// <summary>
        /// Optional filler to use between sections of text.
        /// </summary>
        public virtual string CenterSpace => string.Empty;

        /// <summary>
        /// Tests the character to see if it should be
        /// included in the cleaned output.
        /// </summary>
        /// <param name="charTest"></param>
        /// <returns></returns>
        protected abstract bool IsIncluded(char charTest);

        /// <summary>
        /// Takes some text and clears out spaces and characters we don't want.
        /// </summary>
        /// <param name="strSource"></param>
        /// <returns></returns>
        public string CleanText(string strSource)
        {
            if (string.IsNullOrWhiteSpace(strSource))
            {
                return string.Empty;
            }

            using var sreader = new StringReader(strSource);

            return CleanText(sreader);
        }

        /// <summary>
        /// Takes some text and clears out spaces and characters we don't want.
        /// </summary>
        /// <param name="textReader"></param>
        /// <returns></returns>
        public string CleanText(TextReader textReader)
        {
            var sbOut = new StringBuilder();
            // Read returns -1 at end of input, which casts to the char 0xFFFF. A real U+FFFF
            // character in the input therefore ends the loop early.
            var charSource = (char)textReader.Read();
            bool bTripped = false;

            for (
                ; charSource != unchecked((char)-1)
                ; charSource = (char)textReader.Read())
            {
                // Null characters are dropped outright and do not count as a gap between kept
                // runs.
                if (charSource == '\0')
                {
                    continue;
                }

                if (IsIncluded(charSource))
                {
                    // CenterSpace goes only between two kept runs, never before the first or after
                    // the last. For example, with CenterSpace "-", "  a  b " becomes "a-b".
                    if (bTripped && sbOut.Length > 0)
                    {
                        sbOut.Append(CenterSpace);
                    }

                    sbOut.Append(charSource);
                    bTripped = false;

                    continue;
                }

                bTripped = true;
            }

            return sbOut.ToString();
        }
    }
}
