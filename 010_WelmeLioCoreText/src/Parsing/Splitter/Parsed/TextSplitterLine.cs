/*
 * Splits text into lines through ProcessCRNL, where a CR+LF or LF+CR pair counts as one break, and
 * emits no null markers between lines.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;


namespace WelmeLio.Core.Text.Parsing.Splitter.Parsed
{
    public class TextSplitterLine : TextSplitter
    {
        public TextSplitterLine() { }

        public TextSplitterLine(bool includeEmpty)
        {
            _includeEmpty = includeEmpty;
        }

        private bool _includeEmpty = false;
        /// <summary>
        /// Read at each line break during enumeration, so a change made mid-enumeration affects the
        /// lines that follow.
        /// </summary>
        public bool IncludeEmpty
        {
            get { return _includeEmpty; }
            set { _includeEmpty = value; }
        }

        /// <summary>
        /// Empty lines are returned only when IncludeEmpty is true: a\r\n\r\nb gives a, an empty
        /// line and b, and otherwise gives a and b. A last line without a line break is still
        /// returned, but text that ends in a break adds nothing more.
        /// </summary>
        public override IEnumerable<string> ProcessText(TextReader textReader)
        {

            StringBuilder sbText = new StringBuilder();
            char cProcess = (char)textReader.Read();
            bool bValid;
            while (cProcess != unchecked((char)(-1)))
            {
                if (cProcess != (char)0)
                {
                    if (ProcessCRNL(cProcess, out bValid))
                    {
                        if (bValid && (_includeEmpty || sbText.Length > 0))
                        {
                            yield return sbText.ToString();
                            sbText.Length = 0;
                        }
                    }
                    else
                    {
                        sbText.Append(cProcess);
                    }
                }
                cProcess = (char)textReader.Read();
            }
            if (sbText.Length > 0)
            {
                yield return sbText.ToString();
                sbText.Length = 0;
            }
        }

    }

}
