/*
 * Splits a string into text and token parts, where a token is the content between '{' and '}' and
 * a doubled "{{" or "}}" stands for a literal brace in text. GetStringParts drives a character
 * state machine: _processState points at one of the Process methods, each of which consumes one
 * character, may switch state, and returns true when _parsedPart holds a finished part to yield.
 * Text and token content collect in one shared buffer. All parse state lives in instance fields,
 * so one instance must not run two enumerations interleaved.
 */
using System.Collections.Generic;
using System.Text;

using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;

namespace WelmeLio.Core.Text.Serialisation.Scripting.Parser {
    /// <summary>
    /// String parser to identify tokens based upon fields denoted by '{' and '}'
    /// </summary>
    public class TokenParserDirect : ITokenParser {
        /// <summary>
        /// Current per-character handler; set to ProcessText at the start of each parse and again
        /// by FinishOpenState at its end.
        /// </summary>
        private ProcessCharDelegate _processState;
        private char _quoteChar;
        private bool _escapeString;
        /// <summary>
        /// Set when a part is yielded before the current character was used, so the loop hands that
        /// same character to the new state instead of advancing.
        /// </summary>
        private bool _reprocessChar;

        private readonly StringBuilder _sbBuffer = new StringBuilder();
        /// <summary>
        /// Reused for every part; GetStringParts yields a copy so earlier parts keep their values.
        /// </summary>
        private readonly ParsedPart _parsedPart = new ParsedPart();
        private bool _cleanWhiteSpace = true;

        /// <summary>
        /// Create an instance of a String parser to identify '{' '}' denoted tokens.
        /// </summary>
        public TokenParserDirect() {
        }

        /// <summary> Should whitespace be removed from Token names? </summary>
        public bool CleanWhiteSpace {
            get { return _cleanWhiteSpace; }
            set { _cleanWhiteSpace = value; }
        }

        /// <summary> String open character sequence for tokens. </summary>
        public string OpenToken {
            get { return "{"; }
        }

        /// <summary> String close character sequence for tokens. </summary>
        public string CloseToken {
            get { return "}"; }
        }

        /// <summary>
        /// Parses a string into a sequence of tokens and text segments
        /// </summary>
        /// <param name="strSource">String to parse</param>
        public IEnumerable<ParsedPart> GetStringParts(string strSource) {
            var intPos = 0;
            if (strSource == null) {
                yield break;
            }

            var intLength = strSource.Length;

            // Clears state left by a previous call, including an enumeration abandoned part way
            // through.
            _sbBuffer.Length = 0;
            _quoteChar = '\0';
            _escapeString = false;
            _reprocessChar = false;

            _processState = ProcessText;
            while (intPos < intLength) {
                var cProcess = strSource[intPos];
                if (_processState(cProcess)) {
                    yield return new ParsedPart { PartType = _parsedPart.PartType, Content = _parsedPart.Content };
                    // Only ProcessOpen sets this: for "ab{X}", the text "ab" is yielded when 'X'
                    // is seen, and 'X' is then read again by ProcessToken as the first character
                    // of the token.
                    if (_reprocessChar) {
                        _reprocessChar = false;
                        continue;
                    }
                }
                intPos++;
            }

            // Input that ends inside a token or after a lone brace is returned as text rather than
            // dropped.
            FinishOpenState();

            if (_sbBuffer.Length > 0) {
                yield return new ParsedPart() { PartType = ParsedPart.Type.Text, Content = BufferClose() };
            }
        }

        private delegate bool ProcessCharDelegate(char cProcess);

        // State handling to process individual characters to identify separate parts
        private bool ProcessText(char cProcess) {
            switch (cProcess) {
                //	Open Characters
                case '{':
                    _processState = ProcessOpen;
                    break;

                //	Close Characters
                case '}':
                    _processState = ProcessClose;
                    break;

                //	Append Default
                default:
                    _sbBuffer.Append(cProcess);
                    break;
            }
            return false;
        }

        private bool ProcessOpen(char cProcess) {
            // "{{" adds a literal '{' to the text and stays outside any token.
            if (cProcess == '{') {
                _sbBuffer.Append('{');
                _processState = ProcessText;
            } else {
                _parsedPart.PartType = ParsedPart.Type.Text;
                _parsedPart.Content = BufferClose();
                _processState = ProcessToken;
                // An empty text part is not emitted, so "{X}" at the start yields only the token.
                if (_parsedPart.Content.Length > 0) {
                    _reprocessChar = true;
                    return true;
                }
                // With no text to flush, the character goes straight to ProcessToken, so "{}"
                // yields a token with empty content.
                return ProcessToken(cProcess);
            }
            return false;
        }

        private bool ProcessClose(char cProcess) {
            if (cProcess == '}') {
                _sbBuffer.Append('}');
                _processState = ProcessText;
            } else {
                // A lone '}' outside a token is kept as text and the next character is handled as
                // text, so "a}b" stays "a}b" and "}{X}" still opens a token.
                _sbBuffer.Append('}');
                _processState = ProcessText;
                return ProcessText(cProcess);
            }
            return false;
        }

        private bool ProcessToken(char cProcess) {
            switch (cProcess) {
                case ' ':
                case '\t':
                case '\n':
                case '\r':
                    // With CleanWhiteSpace on, "{ Item . Name }" becomes the token "Item.Name".
                    if (!_cleanWhiteSpace) {
                        _sbBuffer.Append(cProcess);
                    }
                    break;

                // Quote Character
                case '"':
                case '\'':
                    _quoteChar = cProcess;
                    _escapeString = false;
                    // Both quote styles are written as single quotes, the form ExpressionParser
                    // reads as a literal string parameter with backslash escapes.
                    _sbBuffer.Append('\'');
                    _processState = ProcessString;
                    break;

                // Close Character
                case '}':
                    // A '}' inside quotes goes to ProcessString instead, so only an unquoted '}'
                    // ends the token.
                    _parsedPart.PartType = ParsedPart.Type.Token;
                    _parsedPart.Content = BufferClose();
                    _processState = ProcessText;
                    return true;

                // Append (Default)
                default:
                    _sbBuffer.Append(cProcess);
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
                        if (cProcess == _quoteChar) {
                            _sbBuffer.Append('\'');
                            _processState = ProcessToken;
                        } else {
                            // The other quote kind is literal inside the string; a '\'' inside
                            // "..." gets escaped by AppendQuotedChar so the rewritten
                            // single-quoted string stays closed.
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
            // Keeps the rewritten string well formed: "a'b" in double quotes becomes 'a\'b', and a
            // backslash becomes a double backslash.
            if (cProcess == '\'' || cProcess == '\\') {
                _sbBuffer.Append('\\');
            }
            _sbBuffer.Append(cProcess);
        }

        private void FinishOpenState() {
            // When we get here, we were parsing something when we ran out of string
            if (_processState == ProcessOpen) {
                _sbBuffer.Append('{');
            } else if (_processState == ProcessClose) {
                _sbBuffer.Append('}');
            } else if (_processState == ProcessToken || _processState == ProcessString) {
                // An escape still pending at end of input is restored as its backslash.
                if (_escapeString) {
                    _sbBuffer.Append('\\');
                }
                // Puts back the '{' consumed by ProcessOpen, so "ab{X" yields the text "ab" and
                // then the text "{X".
                _sbBuffer.Insert(0, '{');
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
