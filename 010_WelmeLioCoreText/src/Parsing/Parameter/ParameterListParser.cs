/*
 * Splits a parameter list into name/value entries with a per-character state machine that has no
 * line handling. Whitespace and newlines only separate items, ';' ends an entry, and '=' or '/'
 * introduces a value, so a=1 b; c='x y' d yields a with 1, b, c with x y, and d. ProcessExpression
 * feeds each character to the current state, yields the single reused Entry whenever a state
 * returns true, and then resets it.
 */
using System.Collections.Generic;
using System.Text;


namespace WelmeLio.Core.Text.Parsing.Parameter
{
    public class ParameterListParser
    {
        /// <summary>
        /// This result object is shared and reused, so copy Name and Value before requesting the
        /// next entry.
        /// </summary>
        public class Entry
        {
            internal Entry()
            {
                Reset();
            }
            public string Name { get; internal set; }
            public string Value { get; internal set; }

            internal void Reset()
            {
                Name = string.Empty;
                Value = null;
            }
        }

        private delegate bool ProcessCharDelegate(char cProcess);
        private ProcessCharDelegate _processState;

        public ParameterListParser()
        {
        }

        private bool _bDelayCloseText = false;
        private bool _bValueQuoted = false;
        private readonly StringBuilder _sbBuffer = new StringBuilder();
        private char _cValueOpen = (char)0;
        private readonly Entry _expressionCurrent = new Entry();

        /// <summary>
        /// Each call starts in ProcessName. The trailing block turns leftover buffered text into
        /// the name, or into the value once a name exists, so the last item needs no terminator;
        /// for example, x/2 yields x with 2.
        /// </summary>
        public IEnumerable<Entry> ProcessExpression(string strSource)
        {
            int intPos = 0;
            int intLength = strSource.Length;
            _processState = ProcessName;
            while (intPos < intLength)
            {
                char cProcess = strSource[intPos];
                if (_processState.Invoke(cProcess) || _bDelayCloseText)
                {
                    yield return _expressionCurrent;
                    _expressionCurrent.Reset();
                    _bDelayCloseText = false;
                }
                intPos++;
            }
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

            if (!string.IsNullOrEmpty(_expressionCurrent.Name))
            {
                yield return _expressionCurrent;
                _expressionCurrent.Reset();
            }
        }

        /// <summary>
        /// Whitespace closes a non-empty name and moves to ProcessAssignment. ';' returns a
        /// name-only entry. '=' or '/' closes the name, which is null when nothing was buffered,
        /// and starts the value.
        /// </summary>
        private bool ProcessName(char cProcess)
        {
            switch (cProcess)
            {
                case '\t':
                case '\n':
                case '\r':
                case ' ':
                    if (_sbBuffer.Length > 0)
                    {
                        _expressionCurrent.Name = BufferClose();
                        _processState = ProcessAssignment;
                    }
                    break;
                case ';':
                    if (_sbBuffer.Length > 0)
                    {
                        _expressionCurrent.Name = BufferClose();
                        return true;
                    }
                    break;
                case '/':
                case '=':
                    _expressionCurrent.Name = BufferClose();
                    _processState = ProcessValue;
                    break;
                default:
                    _sbBuffer.Append(cProcess);
                    break;
            }
            return false;
        }

        /// <summary>
        /// Runs after a name and whitespace. '=' or '/' still attaches a value, and ';' returns the
        /// name alone. Any other character also returns the name alone and becomes the first
        /// character of the next name, so a b=2 yields a, then b with 2.
        /// </summary>
        private bool ProcessAssignment(char cProcess)
        {
            switch (cProcess)
            {
                case '/':
                case '=':
                    _processState = ProcessValue;
                    goto case '\t';
                case '\t':
                case '\n':
                case '\r':
                case ' ':
                    return false;
                case ';':
                    _processState = ProcessName;
                    return true;
                default:
                    _bDelayCloseText = true;
                    _sbBuffer.Append(cProcess);
                    _processState = ProcessName;
                    return true;
            }
        }

        /// <summary>
        /// An unquoted value ends at the first whitespace or ';' once something is buffered, so it
        /// cannot contain spaces. Separators before its first character are skipped.
        /// </summary>
        private bool ProcessValue(char cProcess)
        {
            switch (cProcess)
            {
                case '\t':
                case '\n':
                case '\r':
                case ' ':
                case ';':
                    if (_sbBuffer.Length > 0)
                    {
                        _expressionCurrent.Value = BufferClose();
                        _processState = ProcessName;
                        return true;
                    }
                    break;
                // A quote opens quoted mode even partway through a value, so a=x'y z' gives the
                // value xy z.
                case '"':
                case '\'':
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

        /// <summary>
        /// Takes everything up to the matching quote, separators included, and returns the entry at
        /// once. An empty pair of quotes gives an empty string because BufferClose sees the quoted
        /// flag.
        /// </summary>
        private bool ProcessQuotedValue(char cProcess)
        {
            if (cProcess == _cValueOpen)
            {
                _expressionCurrent.Value = BufferClose();
                _processState = ProcessName;
                return true;
            }
            _sbBuffer.Append(cProcess);
            return false;
        }

        private void BufferKill()
        {
            _sbBuffer.Length = 0;
        }

        /// <summary>
        /// Returns null for an empty, unquoted buffer and clears the buffer and the quoted flag in
        /// either case.
        /// </summary>
        private string BufferClose()
        {
            string strValue = null;
            if (_bValueQuoted || _sbBuffer.Length > 0)
            {
                strValue = _sbBuffer.ToString();
            }
            _bValueQuoted = false;
            _sbBuffer.Length = 0;
            return strValue;
        }

    }
}
