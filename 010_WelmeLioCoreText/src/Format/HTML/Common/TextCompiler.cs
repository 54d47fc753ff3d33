using WelmeLio.Core.Text.Parsing.Splitter.Parsed;
using System.Text;
using HTMLText = WelmeLio.Core.Text.Serialisation.Markup.HTML.Common.HTMLText;

namespace WelmeLio.Core.WEB.Markup.HTML.Common
{
    /// <summary>
    /// Converts text into wrapped text fit for HTML and other source code.
    /// </summary>
    public class TextCompiler
    {
        private StringBuilder _sbOutputBuffer;

        private readonly HTMLTextDecoder _textDecoder = new HTMLTextDecoder();

        /// <summary>
        /// Tracks if we should format input
        /// </summary>
        private bool _bFormatOutput = true;
        private bool _bDecodeInput;
        private bool _bEncodeOutput;
        private readonly TextSplitterSpace _spaceSplitter = new TextSplitterSpace(false, true);
        private readonly TextSplitterLine _lineSplitter = new TextSplitterLine();
        private int _nLineWidth = 80;

        /// <summary>
        /// Where to wrap long lines of text.
        /// </summary>
        public int LineWidth { get => _nLineWidth; set => _nLineWidth = value; }

        /// <summary>
        /// Tracks if we decode HTML input as we receive it.
        /// </summary>
        /// <remarks>
        /// This does nothing if you don't have any HTML source to convert in the input.
        /// </remarks>
        public bool DecodeInput { get => _bDecodeInput; set => _bDecodeInput = value; }

        /// <summary>
        /// Tracks if we encode output as HTML as we receive it.
        /// </summary>
        public bool EncodeOutput { get => _bEncodeOutput; set => _bEncodeOutput = value; }

        /// <summary>
        /// Tracks if we format output as we receive it.
        /// </summary>
        public bool FormatOutput { get => _bFormatOutput; set => _bFormatOutput = value; }

        /// <summary>
        /// Counts characters in the current buffer.
        /// </summary>
        public int Length => _sbOutputBuffer?.Length ?? 0;

        /// <summary>
        /// Tracks how many tabs to use in indenting
        /// each new block.
        /// </summary>
        public int Indent { get => _nIndent; set => _nIndent = value; }

        /// <summary>
        /// Adds a block of text to output.
        /// </summary>
        /// <param name="strAddition"></param>
        /// <returns>Returns the number of new characters receved.</returns>
        public int WriteText(string strAddition)
            => WriteText(strAddition, false);

        /// <summary>
        /// When FormatOutput is on, text is split on spaces and rewrapped at LineWidth; when it is
        /// off, each line is kept as it stands and only indented.
        /// </summary>
        public int WriteText(string strAddition, bool keepLeadingSpace)
        {
            OutputBuffer_Ensure();

            if (_bFormatOutput)
            {
                return Add_TextBlock(strAddition, keepLeadingSpace);
            }

            return Add_Unchanged(strAddition);
        }

        /// <summary>
        /// Adds a single HTML element to output.
        /// </summary>
        /// <param name="strTag"></param>
        /// <returns>Returns the number of new characters receved.</returns>
        public int WriteInline(string strTag)
        {
            OutputBuffer_Ensure();

            return Add_Word(strTag, false);
        }

        /// <summary>
        /// Returns the text gathered so far and clears the buffer.
        /// </summary>
        public string Compile()
            => OutputBuffer_Close();

        /// <summary>
        /// Returns the number of characters added to the buffer, which can differ from the input
        /// length once encoding, spacing and line breaks are counted.
        /// </summary>
        private int Add_TextBlock(string strAddition, bool keepLeadingSpace)
        {
            if (string.IsNullOrEmpty(strAddition))
            {
                return 0;
            }

            int tokenCount = 0;
            int nLength;
            string strLastToken = null;

            if (_bDecodeInput)
            {
                strAddition = _textDecoder.Decode(strAddition);
            }

            nLength = _sbOutputBuffer.Length;

            foreach (var strToken in _spaceSplitter.Split(strAddition))
            {
                if (strToken is null)
                {
                    continue;
                }

                // An empty first token marks leading whitespace, so the next word is joined with a
                // space to text already in the buffer instead of running on from it.
                if (tokenCount is 0)
                {
                    if (keepLeadingSpace && string.IsNullOrEmpty(strToken))
                    {
                        _bAddSpace = true;
                    }
                }

                strLastToken = strToken;

                var writeLength = Add_Word(strLastToken, _bEncodeOutput);

                if (writeLength > 0)
                {
                    _bAddSpace = true;
                }

                tokenCount++;
            }

            // A trailing empty token means the block ended in whitespace, so the next write starts
            // with a space; otherwise the next write joins straight on.
            if (strLastToken is not null)
            {
                _bAddSpace = strLastToken.Length is 0;
            }

            return _sbOutputBuffer.Length - nLength;
        }

        /// <summary>
        /// The buffer is not rewrapped here, but each line after the first in the whole buffer
        /// starts on a new CRLF line indented by Indent tabs.
        /// </summary>
        private int Add_Unchanged(string strAddition)
        {
            if (string.IsNullOrEmpty(strAddition))
            {
                return 0;
            }

            int nLength = _sbOutputBuffer.Length;

            foreach (var strLine in _lineSplitter.Split(strAddition))
            {
                if (strLine is null)
                {
                    continue;
                }

                // No line break goes before the very first line in the buffer, so the output never
                // opens with a blank line.
                if (_sbOutputBuffer.Length > 0)
                {
                    _sbOutputBuffer.Append("\r\n");
                }

                _sbOutputBuffer.Append('\t', _nIndent);
                _sbOutputBuffer.Append(strLine);
            }

            return _sbOutputBuffer.Length - nLength;
        }

        private bool _bAddSpace = true;

        /// <summary>
        /// The wrap test uses the unencoded word length, so an encoded word such as "&amp;amp;"
        /// counts as one character against LineWidth.
        /// </summary>
        private int Add_Word(string strWord, bool bEncode)
        {
            if (string.IsNullOrEmpty(strWord))
            {
                return 0;
            }

            int nLength = _sbOutputBuffer.Length;

            // The first word in the buffer only gets the indent; the space and wrap tests apply
            // only between words on a line.
            if (_sbOutputBuffer.Length is 0)
            {
                _sbOutputBuffer.Append('\t', _nIndent);
            }
            else if (_bAddSpace && _nCurrentWidth > 0)
            {
                // For example, with LineWidth 80, 76 characters on the line and a five-letter
                // word, 76 + 5 > 80, so the word starts a new line. The separating space is not
                // counted in this test.
                if (_nCurrentWidth + strWord.Length > _nLineWidth)
                {
                    _sbOutputBuffer.Append("\r\n");
                    _sbOutputBuffer.Append('\t', _nIndent);
                    _nCurrentWidth = 0;
                }
                else
                {
                    _sbOutputBuffer.Append(" ");
                    _nCurrentWidth++;
                }
            }

            _sbOutputBuffer.Append(bEncode ? HTMLText.HtmlEncode(strWord) : strWord);
            _nCurrentWidth += strWord.Length;
            _bAddSpace = false;

            return _sbOutputBuffer.Length - nLength;
        }

        /// <summary>
        /// Tracks characters sent to the output buffer since the last line feed.
        /// </summary>
        private int _nCurrentWidth;

        /// <summary>
        /// Tracks how many tabs to use in indenting the current block.
        /// </summary>
        private int _nIndent;

        /// <summary>
        /// Ensures we have a buffer to store intermediate strings.
        /// </summary>
        private void OutputBuffer_Ensure()
        {
            _sbOutputBuffer ??= new StringBuilder();
        }

        /// <summary>
        /// Resets the line width and spacing state with the buffer, so the next block starts fresh
        /// at column zero with no leading space.
        /// </summary>
        private string OutputBuffer_Close()
        {
            var strRet = string.Empty;

            if (_sbOutputBuffer != null)
            {
                strRet = _sbOutputBuffer.ToString();
                _sbOutputBuffer.Length = 0;
                _sbOutputBuffer = null;
            }

            // Runs even when no buffer exists, so calling Compile twice in a row returns an empty
            // string the second time.
            _nCurrentWidth = 0;
            _bAddSpace = false;
            return strRet;
        }
    }
}
