/*
 * Splits delimited text into cells that may be wrapped in FieldOpen and FieldClose, using a state
 * delegate that ProcessCells calls once per character. StateOpen reads unwrapped text and line
 * ends. StateInCell keeps everything, separators and line breaks included. StateClosingCell
 * decides, from the character after a close, whether that close ended the cell, was doubled or was
 * literal. Each state returns true when a cell is complete, and _bCloseRecord tells the loop to
 * follow that cell with a null row marker. With ',' and '[' ']', "[a,b],c\n" gives "a,b", "c",
 * null.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.Parsing.Constant;
using WelmeLio.Core.TextTable.Exceptions;
using WelmeLio.Core.TextTable.Shared;

namespace WelmeLio.Core.TextTable.TableReader.TabularParser.Direct
{
    /// <summary>
    /// Separates a given string by a token using brackets
    /// </summary>
    public class CellParserSeparatorWrappedRes : CellParserDelimeter
    {
        private delegate bool ProcessCharDelegate(char cProcess);
        private ProcessCharDelegate _charProcDelegate;

        private readonly StringBuilder _sbCell = new StringBuilder();
        /// <summary>
        /// _sbCell holds the cell text so far. _sbPending holds a close character and any spaces or
        /// tabs after it until the next character shows whether they belong to the cell.
        /// </summary>
        private readonly StringBuilder _sbPending = new StringBuilder();

        private int _intOpenCount;
        private int _intCloseCount;
        /// <summary>
        /// _intCellCount counts cells yielded in the current row, so the end of input can tell
        /// whether a row is still open. _bCloseRecord is set by a state that ended its cell at a
        /// line break.
        /// </summary>
        private int _intCellCount;
        private bool _bCloseRecord;

        /// <summary>
        /// Constructors.
        /// </summary>
        /// <param name="tokenSet"></param>
        public CellParserSeparatorWrappedRes(DelimeterSet tokenSet)
            : base(tokenSet)
        { }

        /// <summary>
        /// Constructors.
        /// </summary>
        /// <param name="tokenSet"></param>
        public CellParserSeparatorWrappedRes(DelimeterSet tokenSet, int maxCellSize)
            : base(tokenSet, maxCellSize)
        { }

        /// <summary>
        /// The main entry point into the class.  Yields every time a cell is encountered.
        /// </summary>
        /// <param name="textReader">The source text</param>
        /// <returns>A list of fields</returns>
        public override IEnumerable<string> ProcessCells(TextReader textReader)
        {
            // All parse state lives in fields, so it is reset here before the first character, and
            // parsing starts in StateOpen.
            InitState();
            _sbCell.Length = 0;
            _sbPending.Length = 0;
            _intOpenCount = 0;
            _intCloseCount = 0;
            _intCellCount = 0;
            _bCloseRecord = false;
            _charProcDelegate = StateOpen;
            for (char c = ReadChar(textReader); BufferValid; c = ReadChar(textReader))
            {
                if (c != ParserConstants.NullChar)
                {
                    if (c == 0xFFFF)
                        c = '\uFFFD';

                    // Both builders are checked against the limit, but the exception reports only
                    // _sbCell's length.
                    if ((_sbCell.Length > MaxCellSize) || (_sbPending.Length > MaxCellSize))
                        throw new MaxCellSizeException(string.Format("{0} encountered a cell over {1} characters", GetType().Name, MaxCellSize), _sbCell.Length);

                    if (_charProcDelegate(c))
                    {
                        yield return _sbCell.ToString();
                        _sbCell.Length = 0;
                        // A pending close and its trailing whitespace are discarded with the cell,
                        // so "[abc] ," yields "abc".
                        _sbPending.Length = 0;
                        _intOpenCount = 0;
                        _intCloseCount = 0;
                        _intCellCount++;

                        if (_bCloseRecord)
                        {
                            _bCloseRecord = false;
                            yield return null;
                            _intCellCount = 0;
                        }

                        _charProcDelegate = StateOpen;
                    }
                }
            }

            // Delegate equality matches on method and target, so this holds while inside a wrap or
            // just after a close; "[]" alone yields "" and a null. Anything left in _sbPending is
            // dropped, so "[abc]" at end of input gives "abc".
            if (_sbCell.Length > 0 || _intCellCount > 0 || _charProcDelegate != new ProcessCharDelegate(StateOpen))
            {
                yield return _sbCell.ToString();
                _sbCell.Length = 0;
                _intCellCount++;
            }

            if (_intCellCount > 0)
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
            else if (cProcess == Tokens.FieldOpen)
            {
                // A FieldOpen starts a wrap only when the text so far is empty or whitespace, and
                // that whitespace stays in the cell. Any later FieldOpen falls through and is
                // appended as plain text.
                if (_sbCell.FindLast(c => !char.IsWhiteSpace(c)) == -1)
                {
                    _charProcDelegate = StateInCell;
                    _intOpenCount++;
                    return false;
                }
            }

            {
                bool bValid;
                // A line break ends both the cell and the row. The second character of a CR LF
                // pair returns false and adds nothing.
                if (ProcessCRNL(cProcess, false, out bValid))
                {
                    if(bValid)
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

        private bool StateInCell(char cProcess)
        {
            // Inside a wrap, line breaks are appended without ProcessCRNL, so they stay in the
            // cell and are not counted. An open that follows an open already in the cell is
            // dropped.
            if(cProcess == Tokens.FieldClose)
            {
                // The close goes to _sbPending rather than the cell, so it waits until
                // StateClosingCell sees the next character.
                _sbPending.Append(cProcess);
                _charProcDelegate = StateClosingCell;
                _intCloseCount++;
                return false;
            }
            else if (cProcess == Tokens.FieldOpen && _sbCell.EndsWith(Tokens.FieldOpen))
                return false;
            else if (cProcess == Tokens.FieldSeparate && 
                     (_sbCell.EndsWith(Tokens.FieldClose) && ((_intCloseCount % 2) == 1)))
            {
                // From inside a wrap, a separator ends the cell only when the cell ends with a
                // close and the close count is odd. For example "[a]b]]," builds "a]b]" with three
                // closes and ends there.
                ResetCRNL();
                return true;
            }
            else
                _sbCell.Append(cProcess);

            return false;
        }

        private bool StateClosingCell(char cProcess)
        {
            if (cProcess == Tokens.FieldSeparate)
            {
                ResetCRNL();
                return true;
            }
            else if(cProcess == Tokens.FieldClose)
            {
                // When two closes are adjacent, one close is kept and the state goes back inside
                // the wrap. When whitespace came between them, the pending close and whitespace
                // join the cell and the state returns to StateOpen. The second close itself is not
                // appended in either case.
                if(_sbPending.EndsWith(Tokens.FieldClose))
                {
                    _sbCell.Append(_sbPending);
                    _sbPending.Length = 0;
                    _charProcDelegate = StateInCell;
                }
                else
                {
                    _sbCell.Append(_sbPending);
                    _sbPending.Length = 0;
                    _charProcDelegate = StateOpen;
                }

                _intCloseCount++;
                return false;
            }
            
            {
                bool bValid;
                // A line break after a close ends the cell and the row, and the loop discards the
                // pending close.
                if (ProcessCRNL(cProcess, false, out bValid))
                {
                    if (bValid)
                    {
                        _bCloseRecord = true;
                        return true;
                    }

                    return false;
                }
            }

            // Spaces and tabs wait in _sbPending. Any other character shows the close was literal,
            // so the pending text and that character join the cell: "[a]b" continues as "a]b"
            // inside the wrap.
            if(cProcess == ParserConstants.TAB || cProcess == ParserConstants.SPACE)
                _sbPending.Append(cProcess);
            else
            {
                _sbCell.Append(_sbPending);
                _sbPending.Length = 0;
                _sbCell.Append(cProcess);
                _charProcDelegate = StateInCell;
            }

            return false;
        }
    } // CellParserSeparatorWrappedRes
} // WelmeLio.Core.TextTable.TableReader.TabularParser.Direct
