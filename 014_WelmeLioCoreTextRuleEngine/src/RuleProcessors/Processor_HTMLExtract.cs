/*
 * Converts an HTML string to plain text and can shorten it to a maximum length. The constructor
 * copies the rule's truncation settings and builds one parser, one text extractor and one output
 * buffer, and every call reuses them. ProcessString points the extractor at the cleared buffer and
 * runs the parser over the source. It then cuts the buffer by characters or at a word boundary,
 * adding an ellipsis if configured.
 */
using System;
using System.Text;
using System.IO;

using WelmeLio.Core.WEB.Markup.HTML.Extraction;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    public class Processor_HTMLExtract : Processor_Base
    {
        private readonly Rule_HTMLExtract.TruncateAction _truncateAction;
        private readonly int _nMaxLength;
        private readonly bool _bAddEllipsis;

        private HTMLParser _htmlReader;
        private StringBuilder _sbTextOutput;
        private ExtractorText _htmlToText;
        /// <summary>
        /// Callback handed to the parser that reports whether extraction may continue; Initialize
        /// builds it from the truncation mode.
        /// </summary>
        private System.Func<bool> _funcRunning;

        public Processor_HTMLExtract(Rule_HTMLExtract rbBuild)
            : base(rbBuild)
        {
            _truncateAction = rbBuild.Action;
            _nMaxLength = rbBuild.MaxLength;
            _bAddEllipsis = rbBuild.AddEllipsis;

            Initialize();
        }

        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            string strReturn = string.Empty;

            // The buffer is shared across calls, so it is emptied first. The StringWriter writes
            // straight into it, and the extractor is detached afterwards.
            _sbTextOutput.Length = 0;
            using (StringWriter sw = new StringWriter(_sbTextOutput))
            {
                _htmlToText.SetTarget(sw);
                _htmlReader.ProcessSource(strSource, _htmlToText, _funcRunning);
                _htmlToText.SetTarget(null);
            }

            switch (_truncateAction)
            {
                case Rule_HTMLExtract.TruncateAction.TruncateWord:
                    TruncateBufferWord();
                    break;
                case Rule_HTMLExtract.TruncateAction.TruncateChar:
                    TruncateBufferChar();
                    break;
                case Rule_HTMLExtract.TruncateAction.Leave:
                    //Do nothing
                    break;
                default:
                    break;
            }

            return _sbTextOutput.ToString();
        }

        private void Initialize()
        {
            _htmlReader = new HTMLParser();
            _sbTextOutput = new StringBuilder();
            _htmlToText = new ExtractorText();

            // With Leave the callback always answers true. Otherwise it answers false once the
            // buffer reaches MaxLength, and the truncation step later still cuts anything beyond
            // MaxLength.
            if (_truncateAction == Rule_HTMLExtract.TruncateAction.Leave)
            {
                _funcRunning = delegate() { return true; };
            }
            else
            {
                _funcRunning = delegate() { return (_sbTextOutput.Length < _nMaxLength); };
            }
        }

        private void TruncateBufferChar()
        {
            //Truncate longer values
            if (_sbTextOutput.Length > _nMaxLength)
            {
                // The ellipsis counts toward MaxLength: with MaxLength 10 and the ellipsis on, 7
                // characters are kept and '...' brings the length to 10.
                _sbTextOutput.Length = _nMaxLength - (_bAddEllipsis ? 3 : 0);
                if (_bAddEllipsis)
                    _sbTextOutput.Append("...");
            }
        }

        private void TruncateBufferWord()
        {
            //Truncate longer values
            if (_sbTextOutput.Length > _nMaxLength)
            {
                // Scans back from the cutoff for the nearest character that is not a letter or
                // digit. For example, MaxLength 10 with the ellipsis over 'Hello brave world'
                // starts at index 7 ('r'), stops at the space at index 5, and gives 'Hello...'.
                int intMax = _nMaxLength - (_bAddEllipsis ? 3 : 0);
                int i;
                char chTest;

                //Check if our cutoff length lands on a word boundary
                for (i = intMax; i >= 0; i--)
                {
                    chTest = _sbTextOutput[i];
                    if (char.IsWhiteSpace(chTest) || !char.IsLetterOrDigit(chTest))
                        break;
                }

                //Use max length if we don't find a word boundary
                i = (i <= 0 ? intMax : i);

                //Truncate to boundary
                _sbTextOutput.Length = Math.Max(0, i);
                // When no boundary is found, or the only one is at index 0, the cut falls back to
                // the full cutoff and splits the word.
                if (_bAddEllipsis)
                    _sbTextOutput.Append("...");
            }
        }
    }
}
