/*
 * Prepares one cell value for delimited text output. It escapes or doubles characters that would
 * clash with the field delimiters, replaces line breaks with a configured break string, and
 * reports whether the caller must wrap the result in the field open and close characters. The
 * constructor builds two character sets from the delimiter setup: one set of characters that need
 * a prefix, and one set of characters that force surrounding. ProcessString then applies both sets
 * in a single pass. Per-call state is held in fields and cleared at the start of each call, so an
 * instance formats one cell at a time.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.TextTable.Shared;
using Format = WelmeLio.Core.Text.Extensions.LineBreak.Format;

namespace WelmeLio.Core.TextTable.TabularFormat {
    public class CellFormater {
        /// <summary>
        /// '\0' means there is no escape character, in which case characters in _setEscape are
        /// doubled instead.
        /// </summary>
        private readonly char _escapeChar;
        private readonly Format _breakCell;
        /// <summary>
        /// Characters written after a preceding escape character, or doubled when there is none.
        /// </summary>
        private readonly HashSet<char> _setEscape = new HashSet<char>();
        /// <summary>
        /// Characters whose presence in a cell means the cell must be surrounded.
        /// </summary>
        private readonly HashSet<char> _setSurround = new HashSet<char>();
        private readonly string _strCellBreak = string.Empty;
        private readonly StringBuilder _bufferOutput = new StringBuilder();
        /// <summary>
        /// Last CR or LF seen, reset to '\0' by any other character; together with _bAlt it folds a
        /// CR LF or LF CR pair into one break.
        /// </summary>
        private char _cLastCRNL;
        private bool _bAlt;

        #region .Ctor

        public CellFormater(DelimeterSet tokenSet)
            : this(
                tokenSet.FieldSeparate, tokenSet.FieldOpen, tokenSet.FieldClose, tokenSet.EscapeCharacter,
                LineBreak.EnvironmentFormat) { }

        public CellFormater(DelimeterSet tokenSet, Format breakCell)
            : this(
                tokenSet.FieldSeparate, tokenSet.FieldOpen, tokenSet.FieldClose, tokenSet.EscapeCharacter, breakCell) {}

        public CellFormater(char fieldSeparate, char fieldOpen, char fieldClose, char escapeChar)
            : this(fieldSeparate, fieldOpen, fieldClose, escapeChar, LineBreak.EnvironmentFormat) { }

        public CellFormater(char fieldSeparate, char fieldOpen, char fieldClose, char escapeChar, Format breakCell) {
            _escapeChar = escapeChar;
            _breakCell = breakCell;

            // Has Escape
            if(_escapeChar != '\0') {
                // ESC before FieldOpen,FieldClose and themselves

                if(fieldOpen != '\0')
                    _setEscape.Add(fieldOpen);

                if(fieldClose != '\0')
                    _setEscape.Add(fieldClose);

                // Fixed Widths need the separating character escaped
                // except space, since we will see them when we start the next field
                if(_setEscape.Count == 0) {
                    if(fieldSeparate != '\0')
                        _setEscape.Add(fieldSeparate);

                    _setEscape.Add('\r');
                    _setEscape.Add('\n');

                    _strCellBreak = LineBreak.FormatToString(_breakCell, _escapeChar);
                }
                else {
                    // if there are escape characters, FieldSeparate, CR and NL, can't have been escaped
                    if(fieldSeparate != '\0')
                        _setSurround.Add(fieldSeparate);

                    _setSurround.Add('\r');
                    _setSurround.Add('\n');

                    _strCellBreak = LineBreak.FormatToString(_breakCell);
                }

                // because of the first code, this may already be added.
                _setEscape.Add(_escapeChar);
            }
            // no Escaping, so need to surround our chumps
            else {
                // Without an escape character, open and close characters are doubled and also
                // force surrounding; with '"', for example, a"b becomes a""b and needSurrounds is
                // true.
                if(fieldOpen != '\0')
                    _setEscape.Add(fieldOpen);

                if(fieldClose != '\0')
                    _setEscape.Add(fieldClose);

                if(fieldOpen != '\0')
                    _setSurround.Add(fieldOpen);

                if(fieldClose != '\0')
                    _setSurround.Add(fieldClose);

                if(fieldSeparate != '\0')
                    _setSurround.Add(fieldSeparate);

                _setSurround.Add('\r');
                _setSurround.Add('\n');

                _strCellBreak = LineBreak.FormatToString(_breakCell);
            }
        }

        #endregion .Ctor

        #region Properties

        /// <summary>
        /// The <see cref="Format"/> to use for Text Delimited Files
        /// An unknown CRNL will be treated as equal to the identified one
        /// </summary>
        public Format BreakFormatCell {
            get {
                return _breakCell;
            }
        }

        #endregion Properties

        #region Implementation

        /// <summary>
        /// Null or empty input returns an empty string with needSurrounds false.
        /// </summary>
        public string ProcessString(string strSource, out bool needSurrounds) {
            needSurrounds = false;
            if(string.IsNullOrEmpty(strSource))
                return string.Empty;

            var intLength = strSource.Length;

            var index = 0;
            Reset();
            while(index < intLength) {
                var cProcess = strSource[index];

                bool bValid;
                // CR and LF never reach the escape branch; each counted break is replaced whole by
                // _strCellBreak, so "a\r\nb" becomes a, one break string, then b.
                if(ProcessCRNL(cProcess, out bValid)) {
                    if(bValid) {
                        // CRNL requires surrounds when they are in use
                        if(_setSurround.Contains(cProcess))
                            needSurrounds = true;

                        _bufferOutput.Append(_strCellBreak);
                    }
                }
                else {
                    if(_setEscape.Contains(cProcess)) {
                        // The escape character goes first; without one the character itself is
                        // written here, and with the append below it ends up doubled.
                        if(_escapeChar != '\0')
                            _bufferOutput.Append(_escapeChar);
                        else
                            _bufferOutput.Append(cProcess);
                    }

                    _bufferOutput.Append(cProcess);

                    if(_setSurround.Contains(cProcess))
                        needSurrounds = true;
                }

                index++;
            }

            var strOut = _bufferOutput.ToString();
            _bufferOutput.Length = 0;
            return strOut;
        }

        /// <summary>
        /// Traced on "\r\n\r\n": the first \r counts, \n differs and sets _bAlt so it is skipped,
        /// the next \r counts because _bAlt is set, and the last \n is skipped again, which gives
        /// two breaks; "\n\n" also gives two because the same character repeats.
        /// </summary>
        protected bool ProcessCRNL(char cProcess, out bool bValid) {
            bValid = false;

            // CRNL Process
            if(cProcess == '\r' || cProcess == '\n') {
                // 1st CRNL - process
                if(_cLastCRNL == '\0') {
                    bValid = true;
                    _bAlt = false;
                }
                    // same as last or last was first CRNL char of Alt pair - process
                else if(_cLastCRNL == cProcess || _bAlt) {
                    bValid = true;
                    _bAlt = false;
                }
                    // first CRNL after CR or LN, but not match - ignore 1 character
                else {
                    _bAlt = true;
                }

                _cLastCRNL = cProcess;
                return true;
            }

            _cLastCRNL = '\0';
            return false;
        }

        /// <summary>
        /// Run at the start of each ProcessString so that line-break state and buffered text from
        /// one cell do not carry into the next.
        /// </summary>
        private void Reset() {
            _bufferOutput.Length = 0;
            _cLastCRNL = '\0';
            _bAlt = false;
        }

        #endregion Implementation
    }
}
