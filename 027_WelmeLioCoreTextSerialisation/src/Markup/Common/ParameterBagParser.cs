using System.Collections.Generic;
using System.Text;

namespace WelmeLio.Core.Text.Serialisation.Markup.Common
{
    /// <summary>
    /// A a state machine for taking an HTML parameter string and extracting the variable assignments.
    /// </summary>
    public class ParameterBagParser
    {

        /// <summary>
        /// 
        /// </summary>
        private readonly StringBuilder _sbBuffer = new StringBuilder();

        /// <summary>
        /// 
        /// </summary>
        private readonly Entry _expressionCurrent = new Entry();

        /// <summary>
        /// 
        /// </summary>
        private ProcessCharDelegate _processState;

        /// <summary>
        /// 
        /// </summary>
        private bool _bDelayCloseText;

        /// <summary>
        /// 
        /// </summary>
        private bool _bValueQuoted;

        /// <summary>
        /// 
        /// </summary>
        private char _cValueOpen;

        /// <summary>
        /// 
        /// </summary>
        public ParameterBagParser()
        {
        }



        /// <summary>
        /// Decodes the specified input string and yields named value pairs.
        /// </summary>
        /// <param name="strSource">The string source.</param>
        /// <returns></returns>
        public IEnumerable<Entry> ProcessExpression(string strSource)
        {
            // The parser keeps state in fields and hands back one reused Entry, so one instance
            // must not run two enumerations at once.
            int intPos = 0;
            int intLength = strSource.Length;

            _processState = this.ProcessName;
            while (intPos < intLength)
            {
                char cProcess = strSource[intPos];
                // _bDelayCloseText covers the case where a new name starts before "=", so the
                // previous bare name is emitted without a value.
                if (_processState(cProcess) || _bDelayCloseText)
                {
                    // The same Entry object is yielded every time and reset once the caller
                    // resumes, so callers must copy Name and Value before moving on.
                    yield return _expressionCurrent;
                    _expressionCurrent.Reset();
                    _bDelayCloseText = false;
                }
                intPos++;
            }

            // Text left in the buffer at end of input is flushed, e.g. "a=1 b" ends with b in the
            // buffer and is emitted as a bare name.
            if (_sbBuffer.Length > 0)
            {
                if (string.IsNullOrEmpty(_expressionCurrent.Name))
                {
                    _expressionCurrent.Name = BufferClose();
                }
                else
                {
                    _expressionCurrent.Value = BufferClose();
                }
            }

            // An entry with no name is never emitted, so input holding only whitespace yields
            // nothing.
            if (!string.IsNullOrEmpty(_expressionCurrent.Name))
            {
                yield return _expressionCurrent;
                _expressionCurrent.Reset();
            }

        }

        /// <summary>
        /// Processes the name state.
        /// </summary>
        /// <param name="cProcess">The c process.</param>
        private bool ProcessName(char cProcess)
        {
            switch (cProcess)
            {
                case '\r':
                case '\n':
                case '\t':
                case ' ':
                    // Runs of whitespace before a name are skipped because an empty buffer is not
                    // closed.
                    if (_sbBuffer.Length > 0)
                    {
                        _expressionCurrent.Name = BufferClose();
                        _processState = this.ProcessAssignment;
                    }
                    break;
                case '=':
                    // An "=" with no name before it closes an empty buffer, which gives a null
                    // name.
                    _expressionCurrent.Name = BufferClose();
                    _processState = this.ProcessValue;
                    break;
                default:
                    _sbBuffer.Append(cProcess);
                    break;
            }
            return false;
        }

        /// <summary>
        /// Processes the operator state, ensuring that we're about to process an assignment.
        /// </summary>
        /// <param name="cProcess">The c process.</param>
        private bool ProcessAssignment(char cProcess)
        {
            switch (cProcess)
            {
                case '\r':
                case '\n':
                case '\t':
                case ' ':
                    break;
                case '=':
                    _processState = this.ProcessValue;
                    break;
                default:
                    // The character that starts the next name is kept in the buffer so it is not
                    // lost when the bare name is emitted.
                    _bDelayCloseText = true;
                    _sbBuffer.Append(cProcess);
                    _processState = this.ProcessName;
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Processes the value state, either the delayed close text, or quoted.
        /// </summary>
        /// <param name="cProcess">The c process.</param>
        private bool ProcessValue(char cProcess)
        {
            switch (cProcess)
            {
                case '\r':
                case '\n':
                case '\t':
                case ' ':
                    // Whitespace between "=" and the value is skipped; an unquoted value ends at
                    // the first whitespace after it.
                    if (_sbBuffer.Length > 0)
                    {
                        _expressionCurrent.Value = BufferClose();
                        _processState = this.ProcessName;
                        return true;
                    }
                    break;
                case '\'':
                case '"':
                    _cValueOpen = cProcess;
                    // Marking the value as quoted lets BufferClose return "" rather than null for
                    // an empty quoted value such as a="".
                    _bValueQuoted = true;
                    _processState = this.ProcessQuotedValue;
                    break;
                default:
                    _sbBuffer.Append(cProcess);
                    break;
            }
            return false;
        }


        /// <summary>
        /// Processes the quoted value.
        /// </summary>
        /// <param name="cProcess">The c process.</param>
        private bool ProcessQuotedValue(char cProcess)
        {
            // Only the matching quote closes the value, so a double quote may sit inside single
            // quotes and the reverse; there is no escape.
            if (cProcess == _cValueOpen)
            {
                _expressionCurrent.Value = BufferClose();
                _processState = this.ProcessName;
                return true;
            }

            _sbBuffer.Append(cProcess);
            return false;
        }



        /// <summary>
        /// Deletes the contents of the buffer.
        /// </summary>
        private void BufferKill()
        {
            _sbBuffer.Length = 0;
        }

        /// <summary>
        /// Closes the buffer.
        /// </summary>
        /// <returns></returns>
        private string BufferClose()
        {
            string strContents = null;

            // Closing an unquoted empty buffer returns null, which the caller uses to tell a bare
            // name from an empty value.
            if ((_bValueQuoted) || (_sbBuffer.Length > 0))
            {
                strContents = _sbBuffer.ToString();
            }
            
            _bValueQuoted = false;
            _sbBuffer.Length = 0;
            return strContents;
        }




        /// <summary>
        /// Represents a Name-Value pair in an expression string.
        /// </summary>
        public class Entry
        {
            /// <summary>
            /// 
            /// </summary>
            internal Entry()
            {
                Reset();
            }

            /// <summary>
            /// Gets the name of the expression.
            /// </summary>
            /// <value>
            /// The name.
            /// </value>
            public string Name
            {
                get; internal set;
            }


            /// <summary>
            /// Gets the value of the expression.
            /// </summary>
            /// <value>
            /// The value.
            /// </value>
            public string Value
            {
                get; internal set;
            }


            /// <summary>
            /// 
            /// </summary>
            internal void Reset()
            {
                // Name resets to empty, not null, because emission is decided by the IsNullOrEmpty
                // check on Name.
                Name = string.Empty;
                Value = null;
            }
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="cProcess"></param>
        private delegate bool ProcessCharDelegate(char cProcess);
    }
}
