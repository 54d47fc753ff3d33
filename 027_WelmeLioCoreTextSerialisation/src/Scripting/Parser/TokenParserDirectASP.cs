using System.Collections.Generic;
using System.Text;

using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;

namespace WelmeLio.Core.Text.Serialisation.Scripting.Parser {
    /// <summary> String parser to identify tokens based upon the ASP directives for tokens </summary>
    public class TokenParserDirectASP : ITokenParser {
        private ProcessCharDelegate _processState;
        private char _quoteChar;
        private bool _escapeString;

        private readonly StringBuilder _sbBuffer = new StringBuilder();
        private readonly ParsedPart _parsedPart = new ParsedPart();
        private bool _cleanWhiteSpace = true;

        /// <summary>
        /// Create an instance of a String parser to identify ASP directive tokens.
        /// </summary>
        public TokenParserDirectASP() {
        }

        /// <summary> Should whitespace be removed from Token names? </summary>
        public bool CleanWhiteSpace {
            get { return _cleanWhiteSpace; }
            set { _cleanWhiteSpace = value; }
        }

        /// <summary> String open character sequence for tokens. </summary>
        public string OpenToken {
            get { return "<%"; }
        }

        /// <summary> String close character sequence for tokens. </summary>
        public string CloseToken {
            get { return "%>"; }
        }

        /// <summary> Parses a string into a sequence of tokens and text segments </summary>
        /// <param name="strSource">String to parse</param>
        public IEnumerable<ParsedPart> GetStringParts(string strSource) {
            var intPos = 0;
            if (strSource == null) {
                yield break;
            }

            var intLength = strSource.Length;

            _sbBuffer.Length = 0;
            _quoteChar = '\0';
            _escapeString = false;

            //	Process each character in the text
            _processState = ProcessText;
            while (intPos < intLength) {
                var cProcess = strSource[intPos];
                if (_processState(cProcess)) {
                    // The part is copied because _parsedPart is reused and overwritten for every
                    // part.
                    yield return new ParsedPart { PartType = _parsedPart.PartType, Content = _parsedPart.Content };
                }
                intPos++;
            }

            FinishOpenState();

            if (_sbBuffer.Length > 0) {
                yield return new ParsedPart() { PartType = ParsedPart.Type.Text, Content = BufferClose() };
            }
        }

        private delegate bool ProcessCharDelegate(char cProcess);

        private bool ProcessText(char cProcess) {
            //	Each state is a delegate that handles the next character
            //	it will also call the next delegate in line depending upon
            //	the current state.  A hacky but relatively efficient way of 
            //	processing the string.  Could conceivably use a State pattern
            //	instead.	
            if (cProcess == '<') {
                _processState = ProcessOpen;
            } else {
                _sbBuffer.Append(cProcess);
            }
            return false;
        }

        private bool ProcessOpen(char cProcess) {
            //	Check for opening token delimiters
            if (cProcess == '%') {
                _parsedPart.PartType = ParsedPart.Type.Text;
                _parsedPart.Content = BufferClose();
                _processState = ProcessToken;
                // Only "<%" opens a token, and text before it is yielded only when it is not
                // empty.
                return _parsedPart.Content.Length > 0;
            }
            _processState = ProcessText;
            // A '<' that is not followed by '%' is restored, and the character that came after it
            // is processed as text.
            _sbBuffer.Append('<');
            return ProcessText(cProcess);
        }

        private bool ProcessToken(char cProcess) {
            switch (cProcess) {
                case ' ':
                case '\t':
                case '\n':
                case '\r':
                    if (!_cleanWhiteSpace) {
                        _sbBuffer.Append(cProcess);
                    }
                    break;

                // Quote Character
                case '"':
                case '\'':
                    _quoteChar = cProcess;
                    _escapeString = false;
                    _sbBuffer.Append('\'');
                    _processState = ProcessString;
                    break;

                // Close Character
                case '%':
                    // '%' inside a token may start "%>", so the decision waits for the next
                    // character.
                    _processState = ProcessClose;
                    break;

                // Append (default)
                default:
                    _sbBuffer.Append(cProcess);
                    break;
            }
            return false;
        }

        private bool ProcessClose(char cProcess) {
            switch (cProcess) {
                case ' ':
                case '\t':
                case '\n':
                case '\r':
                    // A '%' followed by whitespace is kept as part of the token, and the
                    // whitespace itself is dropped unless CleanWhiteSpace is off.
                    _sbBuffer.Append('%');
                    if (!_cleanWhiteSpace) {
                        _sbBuffer.Append(cProcess);
                    }
                    _processState = ProcessToken;
                    break;

                default:
                    if (cProcess == '>') {
                        _parsedPart.PartType = ParsedPart.Type.Token;
                        _parsedPart.Content = BufferClose();
                        _processState = ProcessText;
                        return true;
                    } else {
                        // A '%' that is not followed by '>' is restored with that character, as
                        // "a%b" stays in the token; a further '%' may still start "%>".
                        _sbBuffer.Append('%');
                        if (cProcess == '%') {
                            break;
                        }
                        _sbBuffer.Append(cProcess);
                        _processState = ProcessToken;
                    }
                    break;
            }

            return false;
        }

        private bool ProcessString(char cProcess) {
            if (_escapeString) {
                _escapeString = false;
                AppendQuotedChar(cProcess);
            } else {
                switch (cProcess) {
                    // Quote Character
                    case '"':
                    case '\'':
                        // Only the quote that opened a string closes it, so the other quote is
                        // kept as content.
                        if (cProcess == _quoteChar) {
                            _sbBuffer.Append('\'');
                            _processState = ProcessToken;
                        } else {
                            AppendQuotedChar(cProcess);
                        }
                        break;

                    // Escape Character
                    case '\\':
                        _escapeString = true;
                        break;

                    // Append (default)
                    default:
                        AppendQuotedChar(cProcess);
                        break;
                }
            }
            return false;
        }

        private void AppendQuotedChar(char cProcess) {
            if (cProcess == '\'' || cProcess == '\\') {
                _sbBuffer.Append('\\');
            }
            _sbBuffer.Append(cProcess);
        }

        /// <summary> When we get here, we were parsing something when we ran out of string </summary>
        private void FinishOpenState() {
            if (_processState == ProcessOpen) {
                _sbBuffer.Append('<');
            } else if (_processState == ProcessClose) {
                // When input ends just after '%' inside a token, that '%' is appended but "<%" is
                // not added back in front.
                _sbBuffer.Append('%');
            } else if (_processState == ProcessToken || _processState == ProcessString) {
                if (_escapeString) {
                    _sbBuffer.Append('\\');
                }
                // An unclosed "<%" token is returned as text with its opening marker put back.
                _sbBuffer.Insert(0, "<%");
            }
            _processState = ProcessText;
        }

        private string BufferClose() {
            var strValue = _sbBuffer.ToString();
            _sbBuffer.Length = 0;
            return strValue;
        }
    }
}
