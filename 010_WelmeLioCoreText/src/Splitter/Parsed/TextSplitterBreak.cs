/*
 * Splits text into pieces at characters that the subclass picks through IsBreak, and marks each
 * line end with a null entry in the output. The inherited ProcessCRNL checks for line breaks
 * first, so CR and LF never reach IsBreak, and a CRLF pair counts as one break. For example, a
 * space splitter with default settings turns "a b\nc" into "a", "b", null, "c", null.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

// http://csharphelper.com/blog/2014/08/split-a-string-into-separate-words-in-c/
// http://www.codeproject.com/Questions/123459/Splitting-a-string-by-CR-LF

namespace WelmeLio.Core.Text.Splitter.Parsed
{
    public abstract class TextSplitterBreak : TextSplitter
    {
        private readonly bool _returnBreakChar;
        private readonly bool _includeEmpty;

        protected TextSplitterBreak(bool returnBreakChar, bool includeEmpty)
            : base()
        {
            _returnBreakChar = returnBreakChar;
            _includeEmpty = includeEmpty;
        }

        /// <summary>
        /// Return whether to include the break character in the stream of characters
        /// defined by the breaking characters
        /// </summary>
        public bool ReturnBreakChar
        {
            get { return _returnBreakChar; }
        }

        /// <summary>
        /// Return whether to include empty strings in the split space list
        /// </summary>
        public bool IncludeEmpty
        {
            get { return _includeEmpty; }
        }

        protected abstract bool IsBreak(char charTest);

        protected abstract bool ReturnBreak(char charTest);

        public override IEnumerable<string> ProcessText(TextReader textReader)
        {
            StringBuilder sbText = new StringBuilder();

            bool bLastBreak = false;

            int intParaCount = 0;

            char cProcess;

            // Read returns -1 at the end of input, and the char cast turns that into U+FFFF, so
            // the loop compares against the same cast of -1.
            while ((cProcess = (char) textReader.Read()) != unchecked((char) -1))
            {
                if (cProcess == '\0')
                {
                    continue; // Ignore null charcater
                }

                // This is cleared for every character, so a trailing empty piece is added at the
                // end of input only when a break is the very last character.
                bLastBreak = false;

                bool bValid;

                if (ProcessCRNL(cProcess, out bValid))
                {
                    if (bValid)
                    {
                        // Returning a break
                        if (sbText.Length > 0)
                        {
                            yield return sbText.ToString();
                            sbText.Length = 0;
                        }

                        yield return null;
                        // The count restarts after each line end, so the closing null below is
                        // added only when pieces came after the last line break.
                        intParaCount = 0;
                    }
                }
                else if (IsBreak(cProcess))
                {
                    // With IncludeEmpty set, two break characters in a row yield an empty string;
                    // a comma splitter turns "a,,b" into "a", "", "b", null.
                    if (_includeEmpty || (sbText.Length > 0))
                    {
                        ResetCRNL();

                        intParaCount++;
                        yield return sbText.ToString();
                        sbText.Length = 0;
                    }

                    if (ReturnBreak(cProcess))
                    {
                        yield return cProcess.ToString();
                    }

                    bLastBreak = true;
                }
                else
                {
                    sbText.Append(cProcess);
                }
            }

            if ((bLastBreak && _includeEmpty) || (sbText.Length > 0))
            {
                yield return sbText.ToString();
                sbText.Length = 0;
                intParaCount++;
            }

            if (intParaCount != 0)
            {
                yield return null;
            }
        }
    }
}
