/*
 * Splits a template string into alternating Text and Token parts. A token is the text between
 * single curly braces, and a doubled brace stands for a literal brace. GetStringParts feeds each
 * character to whichever Process* method _processState currently points at. Each method returns
 * true when a part is complete in _parsedPart, and the loop copies that part out. Text and token
 * content build up in one shared buffer, so every state change that ends a part must close the
 * buffer first. Inside a token, whitespace is collapsed and quoted strings are rewritten with
 * single quotes and backslash escapes; FinishOpenState flushes whatever state the input ends in.
 */
using WelmeLio.Core.Text.Scripting.Interfaces;
using System;
using System.Collections.Generic;
using System.Text;

namespace WelmeLio.Core.Text.Scripting.Parser
{
    /// <summary>
    /// This class is used to parse out 2 different things:  First it parses out string tokens vs exluded
    /// text, secondly it parses out parameters from between the delimiter tokens, such as:
    /// MyText{MyToken("BLAH",32)}MyText
    ///
    /// Will be parsed as
    /// [Text] = MyText
    /// [Token] = MyToken("BLAH",32)
    /// [Text] = MyText
    /// </summary>
    public class TokenParserDirect : ITokenParser
    {
        /// <summary>
        /// The current character handler: ProcessText, ProcessOpen, ProcessClose, ProcessToken or
        /// ProcessString. FinishOpenState compares it by identity.
        /// </summary>
        private ProcessCharDelegate _processState;
        private readonly StringBuilder _sbBuffer = new StringBuilder();
        /// <summary>
        /// Scratch part that the state methods fill in; it is reused for every part, so it must be
        /// copied before it is yielded.
        /// </summary>
        private readonly ParsedPart _parsedPart = new ParsedPart();
        /// <summary>
        /// The quote character that opened the current string; the other quote kind inside that
        /// string is kept as a literal character.
        /// </summary>
        private char _quoteChar;
        /// <summary>
        /// Set after a backslash inside a string, so the next character is taken literally, even
        /// when it is the closing quote.
        /// </summary>
        private bool _escapeString;
        /// <summary>
        /// True once the token has a non-whitespace character, so leading whitespace never becomes
        /// a gap.
        /// </summary>
        private bool _tokenBody;
        /// <summary>
        /// A pending single space that is written only before the next token character, so a run of
        /// whitespace becomes one space and trailing whitespace is dropped.
        /// </summary>
        private bool _tokenGap;
        private bool _cleanWhiteSpace = true;

        /// <summary>
        /// Gets or sets a value indicating whether [clean white space].
        /// </summary>
        /// <value><c>true</c> if [clean white space]; otherwise, <c>false</c>.</value>
        public bool CleanWhiteSpace
        {
            get => _cleanWhiteSpace;
            set => _cleanWhiteSpace = value;
        }

        /// <summary>
        /// The parsing methods test '{' and '}' directly and do not read these properties.
        /// </summary>
        public string OpenToken => "{";

        public string CloseToken => "}";

        /// <summary>
        /// Parses and expression for it's text and tokens, returning the text and token together as a single iterable sequence.
        /// </summary>
        /// <param name="strSource">String source.</param>
        /// <returns>Enumerable sequence of strings and tokens.</returns>
        public IEnumerable<ParsedPart> GetStringParts(string strSource)
        {
            int intPos = 0;
            // A null source yields no parts; an empty source yields none either, because neither
            // the loop nor the final flush adds anything.
            if (strSource == null) yield break;
            int intLength = strSource.Length;

            // All parse state lives in fields of this instance, so it is reset at the start of
            // each enumeration.
            _sbBuffer.Length = 0;
            _quoteChar = (char)0x0;
            _escapeString = false;
            _tokenBody = false;
            _tokenGap = false;

            _processState = ProcessText;

            while (intPos < intLength)
            {
                char c = strSource[intPos];

                // A copy is yielded because _parsedPart is overwritten by the next completed part.
                if (_processState(c))
                    yield return new ParsedPart { PartType = _parsedPart.PartType, Content = _parsedPart.Content };

                intPos++;
            }

            // Input can end in the middle of a brace or a token; FinishOpenState turns that
            // leftover into plain text for the final Text part.
            FinishOpenState();
            if (_sbBuffer.Length > 0)
                yield return new ParsedPart { PartType = ParsedPart.Type.Text, Content = BufferClose() };
        }

        private bool ProcessText(char cProcess)
        {
            switch (cProcess)
            {
                case '{':
                    _processState = ProcessOpen;
                    break;

                case '}':
                    _processState = ProcessClose;
                    break;

                default:
                    _sbBuffer.Append(cProcess);
                    break;
            }
            return false;
        }

        private bool ProcessOpen(char cProcess)
        {
            if (cProcess == '{')
            {
                // The token isn't delimited
                _sbBuffer.Append('{');
                _processState = ProcessText;
            }
            else
            {

                // The text before the brace becomes a Text part only when it is non-empty, so
                // "{a}{b}" yields two Token parts with no empty Text between them.
                _parsedPart.PartType = ParsedPart.Type.Text;
                _parsedPart.Content = BufferClose();
                _processState = ProcessToken;
                _tokenBody = false;
                _tokenGap = false;
                // The character after '{' has already been read and is not fed to ProcessToken, so
                // it must seed the new token here.
                AcceptTokenLead(cProcess);

                return _parsedPart.Content.Length > 0;
            }

            return false;
        }

        private bool ProcessClose(char cProcess)
        {
            if (cProcess == '}')
            {
                // The token isn't delimited
                _sbBuffer.Append('}');
                _processState = ProcessText;
            }
            else
            {
                // Invalid single close, write it then recall the function with the character.
                _sbBuffer.Append('}');
                _processState = ProcessText;
                // A lone '}' outside a token is kept as text, and the next character is handled
                // again as text. For example, "a}b{c}" gives Text "a}b" and then Token "c".
                return ProcessText(cProcess);
            }

            return false;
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

                // Both quote kinds start a string but are written as a single quote, so Fn("x") is
                // emitted as Fn('x').
                case '"':
                case '\'':
                    _quoteChar = cProcess;
                    _escapeString = false;
                    WriteTokenChar('\'');
                    _processState = ProcessString;
                    break;

                // Clearing _tokenGap drops trailing whitespace; "{ a  b }" gives Token "a b".
                case '}':
                    _tokenGap = false;
                    _parsedPart.PartType = ParsedPart.Type.Token;
                    _parsedPart.Content = BufferClose();
                    _processState = ProcessText;
                    return true;

                default:
                    WriteTokenChar(cProcess);
                    break;
            }

            return false;
        }

        /// <summary>
        /// Whitespace inside a string is kept as it is, because this method treats it like any
        /// other character.
        /// </summary>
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

        /// <summary>
        /// Single quotes and backslashes in string content are re-escaped, so "it's" becomes
        /// 'it\'s', while an escaped \" becomes a bare ".
        /// </summary>
        private void AppendQuotedChar(char cProcess)
        {
            if (cProcess == '\'' || cProcess == '\\')
                _sbBuffer.Append('\\');
            _sbBuffer.Append(cProcess);
        }

        private void FinishOpenState()
        {
            if (_processState == ProcessOpen)
            {
                _sbBuffer.Append('{');
            }
            else if (_processState == ProcessClose)
            {
                _sbBuffer.Append('}');
            }
            else if (_processState == ProcessToken || _processState == ProcessString)
            {
                if (_escapeString)
                    _sbBuffer.Append('\\');
                // An unfinished token comes out as text: its buffered, already normalized content
                // gets '{' in front, and a pending backslash is written back. For example, "x{a b"
                // yields Text "x" and then Text "{a b".
                _sbBuffer.Insert(0, '{');
            }
            _processState = ProcessText;
        }

        private void AcceptTokenLead(char cProcess)
        {
            // The first token character skips the usual handling. A quote or '}' here is kept
            // literally, so "{}" does not close as an empty token and a leading quote does not
            // open a string.
            switch (cProcess)
            {
                case '\t':
                case '\n':
                case '\r':
                case ' ':
                    NoteTokenWhiteSpace(cProcess);
                    break;

                case '"':
                case '\'':
                case '}':
                    _sbBuffer.Append(cProcess);
                    _tokenBody = true;
                    break;

                default:
                    WriteTokenChar(cProcess);
                    break;
            }
        }

        private void NoteTokenWhiteSpace(char cProcess)
        {
            // With CleanWhiteSpace off, every whitespace character is kept in the token as it is.
            if (!_cleanWhiteSpace)
            {
                _sbBuffer.Append(cProcess);
                return;
            }

            // With cleaning on, whitespace before the first token character is dropped, and later
            // whitespace only marks a pending gap.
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
