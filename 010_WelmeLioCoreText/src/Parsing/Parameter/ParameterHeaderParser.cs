/*
 * Reads header-style lines of the form name, name: value or name = value one character at a time
 * and yields them as entries. It stops early when the configured exit mode sees an entry that
 * marks the end of the header. ProcessExpression drives a state machine held in _processState:
 * each state method consumes one character, fills the shared buffer and the single reused Entry,
 * moves to the next state, and returns true when the entry is ready. ProcessCR folds a CR+LF or
 * LF+CR pair into one line break, and BufferClose turns the buffer into a name or value.
 */
using System.Collections.Generic;
using System.Text;


namespace WelmeLio.Core.Text.Parsing.Parameter
{
    public class ParameterHeaderParser
    {
        /// <summary>
        /// Selects which entry ends the header in CheckForExit. EndOfSource never ends it, so every
        /// entry up to the end of the text is returned.
        /// </summary>
        public enum ExitMode
        {
            NoValue,
            BlankLine,
            NoValueOrBlankLine,
            EndOfSource
        }

        /// <summary>
        /// Holds one name/value pair. ProcessExpression yields the same instance every time and
        /// resets it before moving on, so a caller must copy Name and Value before asking for the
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
                // Name starts as an empty string and Value as null. A name-only line therefore
                // keeps Value null, which CheckForExit reads as having no value.
                Name = string.Empty;
                Value = null;
            }
        }

        private delegate bool ProcessCharDelegate(char cProcess);
        private ProcessCharDelegate _processState;

        private readonly ExitMode _exitMode = ExitMode.EndOfSource;
        public ParameterHeaderParser(ExitMode exitMode)
        {
            _exitMode = exitMode;
        }

        /// <summary>
        /// Index of the character being scanned. It stays -1 until ProcessExpression is enumerated,
        /// because an iterator body only runs on the first MoveNext.
        /// </summary>
        private int _intPosition = -1;
        public int Position { get { return _intPosition; } }

        private int _intExitLength = -1;
        /// <summary>
        /// Optional cap on scanning. When it is above zero, scanning stops once Position reaches
        /// it, so 64 reads at most characters 0..63. The default of -1 reads the whole source.
        /// </summary>
        public int ExitLength { get { return _intExitLength; } set { _intExitLength = value; } }

        /// <summary>
        /// Set to the index at which an exit entry was found. It stays -1 when enumeration runs to
        /// the end without an exit.
        /// </summary>
        private int _intHeaderLength = -1;
        public int HeaderLength { get { return _intHeaderLength; } }

        /// <summary>
        /// Set when a character that starts the next name also closes the current entry. The loop
        /// clears it after yielding.
        /// </summary>
        private bool _bDelayCloseText = false;
        private bool _bValueQuoted = false;
        /// <summary>
        /// Remembers the last line-break character and whether it completed a pair. Together these
        /// let ProcessCR skip the second character of CR+LF.
        /// </summary>
        private char _cLastCRNL = (char)0;
        private bool _bAlt = false;
        private readonly StringBuilder _sbBuffer = new StringBuilder();
        private char _cValueOpen = (char)0;
        private readonly Entry _expressionCurrent = new Entry();

        /// <summary>
        /// A null source throws only when enumeration starts, not at the call, because this method
        /// is an iterator.
        /// </summary>
        public IEnumerable<Entry> ProcessExpression(string strSource)
        {
            int intLength = strSource.Length;
            _intPosition = 0;
            _intHeaderLength = -1;

            _processState = ProcessName;
            while (_intPosition < intLength)
            {
                char cProcess = strSource[_intPosition];
                // The exit check runs before the yield, so the entry that triggers an exit is
                // never returned. Take BlankLine on the text A: 1\n\nBody: the newline at index 4
                // yields A with 1, and the newline at index 5 closes an empty name. The exit then
                // fires and HeaderLength becomes 5.
                if (_processState.Invoke(cProcess) || _bDelayCloseText)
                {
                    if (CheckForExit(_expressionCurrent))
                    {
                        _intHeaderLength = _intPosition;
                        yield break;
                    }
                    yield return _expressionCurrent;
                    // Reset only clears the entry. A character that ProcessAssignment already
                    // buffered for the next name stays in _sbBuffer.
                    _expressionCurrent.Reset();
                    _bDelayCloseText = false;
                }
                _intPosition++;
                if ((_intExitLength > 0) && (_intPosition >= _intExitLength))
                {
                    break;
                }
            }
            // Text still buffered when the source ends becomes the name if no name was closed yet,
            // and the value otherwise. This means a last line without a newline is still returned.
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

            // At the end, only an entry that has a name is emitted.
            if (!string.IsNullOrEmpty(_expressionCurrent.Name))
            {
                if (CheckForExit(_expressionCurrent))
                {
                    // Here Position equals the number of characters scanned, so HeaderLength
                    // becomes the source length or ExitLength.
                    _intHeaderLength = _intPosition;
                    yield break;
                }
                yield return _expressionCurrent;
                _expressionCurrent.Reset();
            }
        }

        /// <summary>
        /// Collects name characters. Leading spaces and tabs are skipped because they only close a
        /// non-empty buffer. A newline returns the entry, with a null name on an empty line, which
        /// is what the BlankLine exit tests for.
        /// </summary>
        private bool ProcessName(char cProcess)
        {
            // Dropping the second character of a CR+LF pair keeps the pair from being read as an
            // empty line.
            if (ProcessCR(cProcess))
            {
                return false;
            }

            switch (cProcess)
            {
                case '\t':
                case ' ':
                    if (_sbBuffer.Length > 0)
                    {
                        // A space after the name may be followed by ':' or '=' or by a new name;
                        // ProcessAssignment decides which.
                        _expressionCurrent.Name = BufferClose();
                        _processState = ProcessAssignment;
                    }
                    break;
                case '\n':
                case '\r':
                    _expressionCurrent.Name = BufferClose();
                    _processState = ProcessName;
                    return true;
                case ':':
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
        /// Runs after a name and its trailing whitespace. A newline returns the name with a null
        /// value, since the buffer is empty at this point. Any other character starts the next
        /// name, so the current name is returned without a value: Flag Other: 1 yields Flag, then
        /// Other with 1.
        /// </summary>
        private bool ProcessAssignment(char cProcess)
        {
            if(ProcessCR(cProcess))
            {
                return false;
            }

            switch (cProcess)
            {
                case ':':
                case '=':
                    _processState = ProcessValue;
                    // Falls into the whitespace case, so the separator itself returns false and
                    // nothing is emitted.
                    goto case '\t';
                case '\t':
                case ' ':
                    return false;
                case '\n':
                case '\r':
                    _expressionCurrent.Value = BufferClose();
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
        /// Leading spaces and tabs are skipped while the buffer is empty. After that, spaces and
        /// tabs stay in the value up to the newline, trailing ones included.
        /// </summary>
        private bool ProcessValue(char cProcess)
        {
            if(ProcessCR(cProcess))
            {
                return false;
            }

            switch (cProcess)
            {
                case '\t':
                case ' ':
                    if (_sbBuffer.Length > 0)
                    {
                        _sbBuffer.Append(cProcess);
                    }
                    break;
                case '\n':
                case '\r':
                    _expressionCurrent.Value = BufferClose();
                    _processState = ProcessName;
                    return true;

                case '"':
                case '\'':
                    // A quote opens quoted mode only as the first character of a value. Inside an
                    // unquoted value it is kept literally.
                    if (_sbBuffer.Length > 0)
                    {
                        _sbBuffer.Append(cProcess);
                        break;
                    }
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
        /// Copies every character, newlines included, until the quote character that opened the
        /// value appears again. There is no escape, and the entry is returned at the closing quote.
        /// </summary>
        private bool ProcessQuotedValue(char cProcess)
        {
            if (cProcess == _cValueOpen)
            {
                // Because _bValueQuoted is set, an empty pair of quotes yields an empty string
                // rather than null.
                _expressionCurrent.Value = BufferClose();
                _processState = ProcessQuotedValueEnd;
                return true;
            }
            _sbBuffer.Append(cProcess);
            return false;
        }

        /// <summary>
        /// Skips whitespace and the line break that follow a closing quote; the entry has already
        /// been returned.
        /// </summary>
        private bool ProcessQuotedValueEnd(char cProcess)
        {
            if (ProcessCR(cProcess))
            {
                return false;
            }

            // A newline here only returns to ProcessName and yields nothing, so the line break
            // after a quoted value is not read as a blank line.
            switch (cProcess)
            {
                case '\t':
                case ' ':
                    return false;
                case '\n':
                case '\r':
                    _processState = ProcessName;
                    return false;
                default:
                    _processState = ProcessName;
                    // Any other character is passed to ProcessName at once, so it becomes the
                    // first character of the next name.
                    return ProcessName(cProcess);
            }
        }

        /// <summary>
        /// Returns true only for the second character of a mixed pair. For \r\n\r\n the results are
        /// false, true, false, true, so each pair is one break. For \n\n both results are false, so
        /// the two breaks form a blank line.
        /// </summary>
        private bool ProcessCR(char cProcess)
        {
            bool bBreakOnAlt = false;
            if (cProcess == '\n' || cProcess == '\r')
            {
                if (_cLastCRNL == (char)0)
                {
                    _bAlt = false;
                }
                else if (_cLastCRNL == cProcess || _bAlt)
                {
                    _bAlt = false;
                }
                else
                {
                    bBreakOnAlt = true;
                    _bAlt = true;
                }
                _cLastCRNL = cProcess;
            }
            else
            {
                _cLastCRNL = (char)0;
            }
            return bBreakOnAlt;
        }

        private void BufferKill()
        {
            _sbBuffer.Length = 0;
        }

        /// <summary>
        /// Returns null for an empty, unquoted buffer and the buffer text otherwise. It then clears
        /// both the buffer and the quoted flag so the next name or value starts fresh.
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

        /// <summary>
        /// BlankLine needs both parts empty, NoValue needs only an empty value, and
        /// NoValueOrBlankLine needs either part empty. For example, a line : x followed by a
        /// newline has a null name and exits only under NoValueOrBlankLine.
        /// </summary>
        private bool CheckForExit(Entry entry)
        {
            switch (_exitMode)
            {
                case ExitMode.BlankLine:
                    return string.IsNullOrEmpty(entry.Name) && string.IsNullOrEmpty(entry.Value);
                case ExitMode.NoValue:
                    return string.IsNullOrEmpty(entry.Value);
                case ExitMode.NoValueOrBlankLine:
                    return string.IsNullOrEmpty(entry.Name) || string.IsNullOrEmpty(entry.Value);
            }
            return false;
        }


    }
}
