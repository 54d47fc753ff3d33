using WelmeLio.Core.Text.Scripting.Interfaces;
using WelmeLio.Core.Text.Scripting.Parser;
using System;
using System.Collections.Generic;
using System.Text;

namespace WelmeLio.Core.Text.Scripting.Parser
{
    /// <summary>
    /// This class is used to parse out 2 different things:  First it parses out string tokens vs exluded
    /// text, secondly it parses out parameters from between the delimiter tokens, such as:
    /// This is a template with an imbedded {MyToken("BLAH",32)} item!
    ///
    /// Will be parsed as
    /// [Text] = This is a template with an imbedded
    /// [Token] = MyToken("BLAH",32)
    /// [Text] =  item
    ///
    /// </summary>
    public class TokenParserDirectASP : Interfaces.ITokenParser
    {
        private ProcessCharDelegate _processState;
        private readonly StringBuilder _sbBuffer = new StringBuilder();
        private readonly ParsedPart _parsedPart = new ParsedPart();
        private char _quoteChar;
        private bool _escapeString;
        private bool _tokenBody;
        private bool _tokenGap;
        private bool _cleanWhiteSpace = true;

        /// <summary>
        /// Gets or sets a value indicating whether [clean white space].
        /// </summary>
        /// <value><c>true</c> if [clean white space]; otherwise, <c>false</c>.</value>
        public bool CleanWhiteSpace
        {
            get { return _cleanWhiteSpace; }
            set { _cleanWhiteSpace = value; }
        }

        public string OpenToken => "<%";

        public string CloseToken => "%>";

        /// <summary>
        /// Parses and expression for it's text and tokens, returning the text and token together.
        /// </summary>
        /// <param name="strSource">String source.</param>
        /// <returns>Enumerable sequence of strings and tokens.</returns>
        public IEnumerable<ParsedPart> GetStringParts(string strSource)
        {
            int intPos = 0;
            if (strSource == null) yield break;
            int intLength = strSource.Length;

            // The state is reset on every call, so one instance can parse many sources, one at a
            // time.
            _sbBuffer.Length = 0;
            _quoteChar = (char)0x0;
            _escapeString = false;
            _tokenBody = false;
            _tokenGap = false;

            _processState = ProcessText;

            while (intPos < intLength)
            {
                char c = strSource[intPos];

                // A copy is yielded because _parsedPart is reused for every part.
                if (_processState(c))
                    yield return new ParsedPart { PartType = _parsedPart.PartType, Content = _parsedPart.Content };

                intPos++;
            }

            FinishOpenState();
            if (_sbBuffer.Length > 0)
                yield return new ParsedPart { PartType = ParsedPart.Type.Text, Content = BufferClose() };

        }

        private bool ProcessText(char cProcess)
        {
            if (cProcess == '<')
            {
                _processState = ProcessOpen;
            }
            else
            {
                _sbBuffer.Append(cProcess);
            }

            return false;
        }

        /// <summary>
        /// Only "&lt;%" opens a token. Otherwise the '&lt;' becomes text and the second character is
        /// processed as text, so "&lt;&lt;%" still opens a token after the first '&lt;'.
        /// </summary>
        private bool ProcessOpen(char cProcess)
        {
            if (cProcess == '%')
            {
                _parsedPart.PartType = ParsedPart.Type.Text;
                _parsedPart.Content = BufferClose();
                _processState = ProcessToken;
                _tokenBody = false;
                _tokenGap = false;

                // Text before the token is emitted only if non-empty.
                return _parsedPart.Content.Length > 0;
            }
            else
            {
                // The token isn't an ASP token
                _processState = ProcessText;
                _sbBuffer.Append('<');
                return ProcessText(cProcess);
            }
        }

        private bool ProcessToken(char cProcess)
        {
            switch (cProcess)
            {
                case '\t':
                case '\n':
                case '\r':
                case ' ':
                    NoteTokenWhiteSpace(cProcess);
                    break;

                // Quotes are normalized as in the brace parser, and a '%' inside a string cannot
                // close the token.
                case '"':
                case '\'':
                    _quoteChar = cProcess;
                    _escapeString = false;
                    WriteTokenChar('\'');
                    _processState = ProcessString;
                    break;

                // '%' only starts a close; the token ends if '>' follows.
                case '%':
                    _processState = ProcessClose;
                    break;

                default:
                    WriteTokenChar(cProcess);
                    break;
            }

            return false;
        }

        private bool ProcessClose(char cProcess)
        {
            // A '%' not followed by '>' is kept in the token. In "%%>" the second '%' may still
            // start the close.
            switch (cProcess)
            {
                case '\t':
                case '\n':
                case '\r':
                case ' ':
                    WriteTokenChar('%');
                    NoteTokenWhiteSpace(cProcess);
                    _processState = ProcessToken;
                    break;

                case '>':
                    _tokenGap = false;
                    _parsedPart.PartType = ParsedPart.Type.Token;
                    _parsedPart.Content = BufferClose();
                    _processState = ProcessText;
                    return true;

                default:
                    WriteTokenChar('%');
                    if (cProcess == '%')
                        break;
                    WriteTokenChar(cProcess);
                    _processState = ProcessToken;
                    break;
            }

            return false;
        }

        private bool ProcessString(char cProcess)
        {
            if (_escapeString)
            {
                // Write the escaped character.  If it is the quote character, don't close the string.
                _escapeString = false;
                AppendQuotedChar(cProcess);
                return false;
            }

            switch (cProcess)
            {
                case '"':
                case '\'':
                    if (cProcess == _quoteChar)
                    {
                        _sbBuffer.Append('\'');
                        _processState = ProcessToken;
                    }
                    else
                    {
                        AppendQuotedChar(cProcess);
                    }
                    break;

                default:
                    if (cProcess == '\\')
                    {
                        _escapeString = true;
                    }
                    else
                    {
                        AppendQuotedChar(cProcess);
                    }
                    break;
            }

            return false;
        }

        private void AppendQuotedChar(char cProcess)
        {
            if (cProcess == '\'' || cProcess == '\\')
                _sbBuffer.Append('\\');
            _sbBuffer.Append(cProcess);
        }

        /// <summary>
        /// At end of input a pending '&lt;' or '%' is restored. An unclosed token is returned as
        /// text with "&lt;%" put back, in its normalized form.
        /// </summary>
        private void FinishOpenState()
        {
            if (_processState == ProcessOpen)
            {
                _sbBuffer.Append('<');
            }
            else if (_processState == ProcessClose)
            {
                _sbBuffer.Append('%');
            }
            else if (_processState == ProcessToken || _processState == ProcessString)
            {
                if (_escapeString)
                    _sbBuffer.Append('\\');
                _sbBuffer.Insert(0, "<%");
            }
            _processState = ProcessText;
        }

        /// <summary>
        /// With cleaning on, leading and trailing whitespace is dropped and inner runs shrink to
        /// one space.
        /// </summary>
        private void NoteTokenWhiteSpace(char cProcess)
        {
            if (!_cleanWhiteSpace)
            {
                _sbBuffer.Append(cProcess);
                return;
            }

            if (_tokenBody)
                _tokenGap = true;
        }

        private void WriteTokenChar(char cProcess)
        {
            if (_tokenGap)
            {
                _sbBuffer.Append(' ');
                _tokenGap = false;
            }
            _sbBuffer.Append(cProcess);
            _tokenBody = true;
        }

        private string BufferClose()
        {
            string rtn = _sbBuffer.ToString();
            _sbBuffer.Length = 0;
            return rtn;
        }

        private delegate bool ProcessCharDelegate(char cProcess);
    }
}
