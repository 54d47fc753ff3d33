using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Interface;

namespace WelmeLio.Core.TextTable.TableReader.TabularParser.Direct
{
    /// <summary>
    /// Base class for specific parser implementations.
    /// </summary>
    public abstract class CellParser : ICellParserLine
    {
        private char _cLastCRNL;
        private bool _bAlt;

        private int _intRowNLCount;
        private int _intRowCRCount;
        private int _intCellNLCount;
        private int _intCellCRCount;

        private bool _bTrailingLine;

        private readonly char[] _acBuffer = new char[1024];
        private int _intBufPos;
        private int _intBufFilled;
        private bool _bufferValid = true;

        protected CellParser()
        {
        }

        /// <summary>
        /// The number of carriage return characters encountered in the row
        /// </summary>
        public int RowCRCount { get { return _intRowCRCount; } }
        /// <summary>
        /// The number of new line characters encountered in the row
        /// </summary>
        public int RowNLCount { get { return _intRowNLCount; } }

        /// <summary>
        /// The number of carriage return characters encountered in the cell
        /// </summary>
        public int CellCRCount { get { return _intCellCRCount; } }
        /// <summary>
        /// The number of new line characters encountered in the cell
        /// </summary>
        public int CellNLCount { get { return _intCellNLCount; } }

        /// <summary>
        /// Indicates if the input ended with a line break
        /// </summary>
        public bool TrailingLine { get { return _bTrailingLine; } }

        /// <summary>
        /// Given the parser type, process the given text delimited into single cells
        /// </summary>
        /// <param name="textReader">The input text to parse</param>
        /// <returns>A list of cells (or a null to indicate a end of row marker</returns>
        public abstract IEnumerable<string> ProcessCells(TextReader textReader);

        /// <summary>
        /// Given the parser type, process the given text delimited into single cells
        /// </summary>
        /// <param name="stringSource">The complete input text to parse</param>
        /// <returns>A list of cells (or a null to indicate a end of row marker</returns>
        public IEnumerable<string> ProcessCells(string stringSource)
        {
            // The reader is disposed only when the enumeration finishes or the caller disposes the
            // enumerator.
            using(StringReader stringReader = new StringReader(stringSource))
                foreach(string value in ProcessCells(stringReader))
                    yield return value;

            yield break;
        }
        protected bool BufferValid
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return _bufferValid; }
        }

        /// <summary>
        /// Classifies one character as a line break or not and tracks CR/LF pairing. Returns true
        /// for any CR or LF; bValid is set only when the break ends a line, so the second half of a
        /// mixed pair ("\r\n" or "\n\r") is swallowed.
        /// </summary>
        protected bool ProcessCRNL(char cProcess, bool cell, out bool bValid)
        {
            bValid = false;
            // Any other character clears the pairing state, so a later CR or LF starts a fresh
            // line break.
            if ((cProcess != '\r') && (cProcess != '\n'))
            {
                _cLastCRNL = '\0';
                return false;
            }

            // Counts every CR and LF, including the swallowed second half of a pair, so the counts
            // can exceed the number of rows.
            if (cell)
            {
                if (cProcess == '\r')
                    _intCellCRCount++;
                else
                    _intCellNLCount++;
            }
            else
            {
                if (cProcess == '\r')
                    _intRowCRCount++;
                else
                    _intRowNLCount++;
            }
                
            // First break after ordinary text always ends the line.
            if (_cLastCRNL == 0)
            {
                bValid = true; // Blank lines
                _bAlt = false;
            }
            else if ((_cLastCRNL == cProcess) || (_bAlt))
            {
                bValid = true; // Blank lines
                _bAlt = false;
            }
            else
            {
                // A differing partner of the previous break; mark it so the following break is
                // honoured.
                _bAlt = true;
            }

            _cLastCRNL = cProcess;
            return true;
        }

        /// <summary>
        /// Called after a field separator so a break right after it is treated as a new line break
        /// and not as the partner of an earlier one.
        /// </summary>
        protected void ResetCRNL()
        {
            _cLastCRNL = '\0';
        }

        protected void ProcessEndOfFile()
        {
            // True only when the last character consumed before end of input was a CR or LF.
            _bTrailingLine = (_cLastCRNL != '\0');
        }

        /// <summary>
        /// Must be called at the start of each ProcessCells pass; otherwise a reused parser would
        /// see BufferValid still false and yield nothing.
        /// </summary>
        protected void InitState()
        {
            _intBufPos = 0;
            _intBufFilled = 0;
            _bufferValid = true;
        }

        /// <summary>
        /// Reads through a 1024-char buffer. When the reader is exhausted it returns '\0' and
        /// clears BufferValid, so callers must test BufferValid and not the returned char.
        /// </summary>
        protected char ReadChar(TextReader textReader)
        {
            if (_intBufPos < _intBufFilled)
                return _acBuffer[_intBufPos++];

            _intBufPos = 0;
            _intBufFilled = textReader.Read(_acBuffer, 0, _acBuffer.Length);
            if (_intBufPos < _intBufFilled)
                return _acBuffer[_intBufPos++];
            
            _bufferValid = false;
            return '\0';
        }
    } // CellParser
} // WelmeLio.Core.TextTable.TableReader.TabularParser.Direct
