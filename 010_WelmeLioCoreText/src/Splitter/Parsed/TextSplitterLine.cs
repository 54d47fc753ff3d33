/*
 * Splits text into lines at CR and LF, using the inherited ProcessCRNL so that a CRLF or LFCR pair
 * ends one line, not two. Empty lines are yielded only when IncludeEmpty is set: "a\r\n\r\nb"
 * gives "a", "", "b" with it and "a", "b" without it.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace WelmeLio.Core.Text.Splitter.Parsed
{
    public class TextSplitterLine : TextSplitter
    {
        private bool _includeEmpty;

        public TextSplitterLine()
            : base()
        {
        }

        public TextSplitterLine(bool includeEmpty)
            : base()
        {
            _includeEmpty = includeEmpty;
        }

        public bool IncludeEmpty
        {
            get { return _includeEmpty; }
            set { _includeEmpty = value; }
        }

        public override IEnumerable<string> ProcessText(TextReader textReader)
        {
            StringBuilder sbText = new StringBuilder();

            char cProcess;
            while ((cProcess = (char) textReader.Read()) != unchecked((char) -1))
            {
                if (cProcess == (char) 0)
                {
                    continue;
                }

                if (ProcessCRNL(cProcess, out var bValid))
                {
                    // The second half of a CR/LF pair is skipped here, so it does not produce an
                    // extra empty line.
                    if (!bValid)
                    {
                        continue;
                    }

                    if (_includeEmpty || (sbText.Length > 0))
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

            // Text after the last line break is still returned, but no empty piece is added when
            // the input ends with a break.
            if (sbText.Length > 0)
            {
                yield return sbText.ToString();
                sbText.Length = 0;
            }
        }
    }
}
