/*
 * Splits separator-delimited text into cells, where an escape character lets a separator, a line
 * break or the escape itself be kept as text. ProcessCells passes each character to the current
 * state. StateOpen handles separators, line ends and plain text, while StateInEscape handles the
 * single character after an escape and then returns to StateOpen. A state returns true when a cell
 * is complete, and _bCloseRecord makes the loop also yield a null row marker. With ',' and '\',
 * "a\,b,c\n" gives "a,b", "c", null.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using WelmeLio.Core.Text.Parsing.Constant;
using WelmeLio.Core.TextTable.Exceptions;
using WelmeLio.Core.TextTable.Shared;

namespace WelmeLio.Core.TextTable.TableReader.TabularParser.Direct
{
    /// <summary>
    /// Separates a given string by a token
    /// </summary>
    public class CellParserSeperatorEscape : CellParserDelimeter
    {
        private delegate bool ProcessCharDelegate(char cProcess);
        private ProcessCharDelegate _charProcDelegate;

        private readonly StringBuilder _sbCell = new StringBuilder();
        /// <summary>
        /// Counts cells already yielded in the current row; the end of input uses it to decide
        /// whether a row is still open.
        /// </summary>
        private int _intCellCount;
        private bool _bCloseRecord;

        /// <summary>
        /// Constructors.
        /// </summary>
        /// <param name="tokenSet"></param>
        public CellParserSeperatorEscape(DelimeterSet tokenSet)
            : base(tokenSet)
        { }

        /// <summary>
        /// Constructors.
        /// </summary>
        /// <param name="tokenSet"></param>
        public CellParserSeperatorEscape(DelimeterSet tokenSet, int maxCellSize)
            : base(tokenSet, maxCellSize)
        { }

        /// <summary>
        /// The main entry point into the class.  Yields every time a cell is encountered.
        /// </summary>
        /// <param name="textReader">The source text</param>
        /// <returns>A list of fields</returns>
        public override IEnumerable<string> ProcessCells(TextReader textReader)
        {
            // State lives in fields, so it is reset at the start of each call.
            _intCellCount = 0;
            _bCloseRecord = false;
            _charProcDelegate = StateOpen;

            InitState();
            _sbCell.Length = 0;
            for(char c = ReadChar(textReader); BufferValid; c = ReadChar(textReader))
            {
                if (c != ParserConstants.NullChar)
                {
                    if (c == 0xFFFF)
                        c = '\uFFFD';

                    if (_sbCell.Length > MaxCellSize)
                        throw new MaxCellSizeException(string.Format("{0} encountered a cell over {1} characters", GetType().Name, MaxCellSize), _sbCell.Length);

                    if (_charProcDelegate(c))
                    {
                        yield return _sbCell.ToString();
                        _sbCell.Length = 0;
                        _intCellCount++;

                        // Only a cell ended by a line break closes the row.
                        if(_bCloseRecord)
                        {
                            _bCloseRecord = false;
                            yield return null;
                            _intCellCount = 0;
                        }

                        _charProcDelegate = StateOpen;
                    }
                }
            }

            // Text left at end of input, or a row that already has cells, gets a final cell, so
            // "a," yields "a" and "". An escape that is the last character adds nothing, so "ab\"
            // gives "ab".
            if(_sbCell.Length > 0 || _intCellCount > 0)
            {
                yield return _sbCell.ToString();
                _sbCell.Length = 0;
                _intCellCount++;
            }

            if(_intCellCount > 0)
                yield return null;

            ProcessEndOfFile();
        }

        private bool StateOpen(char cProcess)
        {
            if (cProcess == Tokens.FieldSeparate)
            {
                ResetCRNL();
                return true;
            }
            else if (cProcess == Tokens.EscapeCharacter)
                _charProcDelegate = StateInEscape;
            else
            {
                bool bValid;
                // An unescaped line break ends the cell and the row. The second character of a CR
                // LF pair returns false and adds nothing.
                if (ProcessCRNL(cProcess, false, out bValid))
                {
                    if (bValid)
                    {
                        _bCloseRecord = true;
                        return true;
                    }
                }                    
                else
                    _sbCell.Append(cProcess);
            }

            return false;
        }

        private bool StateInEscape(char cProcess)
        {
            // An escaped CR or LF is appended without ProcessCRNL, so it becomes part of the cell
            // and is not counted.
            if (cProcess == Tokens.EscapeCharacter ||
                cProcess == Tokens.FieldSeparate ||
                cProcess == ParserConstants.CR ||
                cProcess == ParserConstants.NL)
                _sbCell.Append(cProcess);
            else
            {
                // Any other character keeps the escape in front of it, so "\t" stays as those two
                // characters.
                _sbCell.Append(Tokens.EscapeCharacter);
                _sbCell.Append(cProcess);
            }

            _charProcDelegate = StateOpen;
            return false;
        }
    } // CellParserSeperatorEscape
} // WelmeLio.Core.TextTable.TableReader.TabularParser.Direct
