/*
 * Splits a template expression into name/value entries with a character-by-character state
 * machine, in which neither a name nor a value is required. ProcessExpression feeds each character
 * to the current state handler: name, assignment, value or quoted value. The handlers collect text
 * in one shared buffer, switch the state delegate and return true when an entry is complete.
 * Entries are yielded lazily, and any text still buffered is flushed when the input ends. All
 * parse state lives in instance fields, so enumerations on one parser share it.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace WelmeLio.Core.WEB.Common
{
    /// <summary>
    /// Implements a template expression parser to build a parameter bag. A primary
    /// concept of the state machine is not having required fields such as name or value.
    /// </summary>
    public class ParameterBagParser
    {
        #region Entry Type

        /// <summary>
        /// Small POD to represent an entry in the parameter bag.
        /// </summary>
        public class Entry
        {
            #region Constructor

            internal Entry()
            {
                // Reset supplies the initial state: Name is empty and Value is null.
                this.Reset();
            }

            #endregion
            #region Properties

            /// <summary>
            /// Gets the name of the parameter entry.
            /// </summary>
            public string Name { get; internal set; }

            /// <summary>
            /// Gets the value of the parameter entry.
            /// </summary>
            public string Value { get; internal set; }

            #endregion
            #region Processing

            internal void Reset()
            {
                this.Name = string.Empty;
                // Null marks an entry with no value, which differs from an empty quoted value,
                // since BufferClose returns that as an empty string.
                this.Value = null;
            }

            #endregion
        }

        #endregion
        #region Declarations

        /// <summary>
        /// Each state handler takes one character and returns true when that character completes
        /// the current entry.
        /// </summary>
        private delegate bool ProcessCharDelegate(char cProcess);

        private readonly StringBuilder _sbBuffer = new StringBuilder();
        private readonly Entry _expressionCurrent = new Entry();
        private ProcessCharDelegate _processState;
        /// <summary>
        /// Set when a name followed by whitespace turns out to have no assignment, so the loop
        /// emits that name with a null Value.
        /// </summary>
        private bool _bDelayCloseText;
        private bool _bValueQuoted;
        /// <summary>
        /// Only this same character closes the quoted value, so the other quote kind can appear
        /// inside it.
        /// </summary>
        private char _cValueOpen;

        #endregion
        #region Contructor

        /// <summary>
        /// Initializes an instance of the ParameterBagParser class.
        /// </summary>
        public ParameterBagParser()
        {
        }

        #endregion
        #region Processing

        /// <summary>
        /// Processes the provided source expression string generating
        /// an IEnumerator representing the functions parameter bag map.
        /// </summary>
        public IEnumerable<Entry> ProcessExpression(string strSource)
        {
            var intPos = 0;
            var intLength = strSource.Length;
            // Every run starts in the name state, but the buffer and flags are not cleared here.
            _processState = ProcessName;

            while (intPos < intLength)
            {
                var cProcess = strSource[intPos];
                if (_processState(cProcess) || _bDelayCloseText)
                {
                    // The same Entry instance is yielded each time and is reset once the consumer
                    // resumes, so callers must copy Name and Value before advancing.
                    yield return _expressionCurrent;
                    _expressionCurrent.Reset();
                    _bDelayCloseText = false;
                }
                intPos++;
            }

            // Text still buffered at the end becomes the name if none was set, otherwise the
            // value; "a=1 b" yields {a,1} in the loop and {b,null} here.
            if (_sbBuffer.Length > 0)
            {
                if (string.IsNullOrEmpty(_expressionCurrent.Name))
                    _expressionCurrent.Name = BufferClose();
                else
                    _expressionCurrent.Value = BufferClose();
            }

            // Input that ends after a name, such as "a = ", still yields that name with a null
            // Value.
            if (string.IsNullOrEmpty(_expressionCurrent.Name) == false)
            {
                yield return _expressionCurrent;
                _expressionCurrent.Reset();
            }
        }

        private bool ProcessName(char cProcess)
        {
            switch (cProcess)
            {
                case ' ':
                case '\r':
                case '\n':
                case '\t':
                    // Leading whitespace is skipped, while whitespace after name text closes the
                    // name and waits for '=' or '/'.
                    if (_sbBuffer.Length > 0)
                    {
                        _expressionCurrent.Name = BufferClose();
                        _processState = ProcessAssignment;
                    }
                    break;
                    
                // '=' and '/' act as interchangeable assignment markers.
                case '=':
                case '/':
                    _expressionCurrent.Name = BufferClose();
                    _processState = ProcessValue;
                    break;

                default:
                    _sbBuffer.Append(cProcess);
                    break;
            }

            return false;
        }

        private bool ProcessAssignment(char cProcess)
        {
            switch (cProcess)
            {
                case ' ':
                case '\r':
                case '\n':
                case '\t':
                    break;

                case '='://Side affect free
                case '/'://Side affect free
                    _processState = ProcessValue;
                    break;

                // Any other character starts the next name: it goes into the now-empty buffer and
                // the pending name is emitted without a value, so "flag other" yields {flag,null}
                // and then {other,null}.
                default:
                    _bDelayCloseText = true;
                    _sbBuffer.Append(cProcess);
                    this._processState = ProcessName;
                    return true;
            }

            return false;
        }

        private bool ProcessValue(char cProcess)
        {
            switch (cProcess)
            {
                case ';'://Side affect free
                case '\r':
                case '\n':
                case '\t':
                case ' ':
                    // Separators before any value text are skipped, so "a = 1" gives the value
                    // "1"; after value text they close the value and complete the entry.
                    if (_sbBuffer.Length > 0)
                    {
                        _expressionCurrent.Value = BufferClose();
                        _processState = ProcessName;
                        return true;
                    }
                    break;

                // The quote characters themselves are not stored, so 'x"y' gives the value x"y.
                case '\'':
                case '\"':
                    _cValueOpen = cProcess;
                    _bValueQuoted = true;
                    _processState = ProcessQuotedValue;
                    break;

                default:
                    _sbBuffer.Append(cProcess);
                    break;
            }

            return false;
        }

        private bool ProcessQuotedValue(char cProcess)
        {
            // Nothing is escaped: the first matching quote ends the value.
            if (cProcess == _cValueOpen)
            {
                _expressionCurrent.Value = BufferClose();
                _processState = ProcessName;
                return true;
            }

            _sbBuffer.Append(cProcess);
            return false;

        }

        #endregion
        #region Buffer Methods

        private void BufferKill()
        {
            _sbBuffer.Length = 0;
        }

        private string BufferClose()
        {
            string strReturn = null;
            // An empty unquoted buffer yields null while an empty quoted one yields "", and the
            // flag is cleared for the next token.
            if (_bValueQuoted || (_sbBuffer.Length > 0))
                strReturn = _sbBuffer.ToString();

            _bValueQuoted = false;
            _sbBuffer.Length = 0;
            return strReturn;
        }

        #endregion
    }
}
