/*
 * Splits separator-delimited text into cells that may be wrapped in FieldOpen and FieldClose,
 * where a doubled close stands for one literal close. StateOpen handles unwrapped text and line
 * ends. StateInCell appends every character, closes included, and moves to StateClosingCell on a
 * close. StateClosingCell then either keeps one close for a doubled pair or strips the close and
 * handles the character as StateOpen would. With ',' and '[' ']', "[a,]]b],c\n" gives "a,]b", "c",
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
    /// Separates a given string by a token
    /// </summary>
    public class CellParserSeperatorWrapped : CellParserDelimeter
    {
        private delegate bool ProcessCharDelegate(char cProcess);
        private ProcessCharDelegate _charProcDelegate;

        private readonly StringBuilder _sbCell = new StringBuilder();
        /// <summary>
        /// Counts cells yielded in the current row; the end of input uses it to decide whether a
        /// row is still open.
        /// </summary>
        private int _intCellCount;
        private bool _bCloseRecord;

        /// <summary>
        /// Constructors.
        /// </summary>
        /// <param name="tokenSet"></param>
        public CellParserSeperatorWrapped(DelimeterSet tokenSet)
            : base(tokenSet)
        { }

        /// <summary>
        /// Constructors.
        /// </summary>
        /// <param name="tokenSet"></param>
        public CellParserSeperatorWrapped(DelimeterSet tokenSet, int maxCellSize)
            : base(tokenSet, maxCellSize)
        { }

        /// <summary>
        /// The main entry point into the class.  Yields every time a cell is encountered.
        /// </summary>
        /// <param name="textReader">The source text</param>
        /// <returns>A list of fields</returns>
        public override IEnumerable<string> ProcessCells(TextReader textReader)
        {
            // State lives in fields, so it is reset before the first character.
            InitState();
            _sbCell.Length = 0;
            _intCellCount = 0;
            _bCloseRecord = false;
            _charProcDelegate = StateOpen;
            for (char c = ReadChar(textReader); BufferValid; c = ReadChar(textReader))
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

                        // Only a cell ended by an unwrapped line break closes the row.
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

            if (_sbCell.Length > 0 || _intCellCount > 0)
            {
                // A wrapped cell that ends the input still has its close appended by StateInCell,
                // so one trailing FieldClose is removed here: "[abc]" gives "abc".
                if(_sbCell.EndsWith(Tokens.FieldClose))
                    _sbCell.Length -= 1;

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
                // appended.
                if (_sbCell.FindLast(c => !char.IsWhiteSpace(c)) == -1)
                {
                    _charProcDelegate = StateInCell;
                    return false;
                }
            }

            {
                bool bValid;
                // A line break outside a wrap ends the cell and the row. The second character of a
                // CR LF pair returns false and adds nothing.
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
            // The close is still appended below, and StateClosingCell keeps or removes it once it
            // sees the next character. Line breaks and separators inside the wrap are appended as
            // text.
            if(cProcess == Tokens.FieldClose)
                _charProcDelegate = StateClosingCell;

            // When open and close differ, an open right after an open already in the cell replaces
            // it, so "[[" inside a wrap stores one "[". When the two characters are equal, a
            // repeat is handled as a close instead.
            if (cProcess == Tokens.FieldOpen && 
                Tokens.FieldOpen != Tokens.FieldClose &&
                _sbCell.EndsWith(Tokens.FieldOpen))
                _sbCell.Length -= 1;

            _sbCell.Append(cProcess);
            return false;
        }

        private bool StateClosingCell(char cProcess)
        {
            // On entry the cell ends with the close that StateInCell appended. A second close
            // leaves that one in place as a literal, and the state goes back inside the wrap.
            if (_sbCell.EndsWith(Tokens.FieldClose))
            {
                if (cProcess == Tokens.FieldClose)
                {
                    _charProcDelegate = StateInCell;
                    return false;
                }

                // Otherwise the close is stripped and the character is handled as in StateOpen, so
                // text after a close joins the cell: "[ab]c" gives "abc".
                _sbCell.Length -= 1;
            }

            _charProcDelegate = StateOpen;

            if(cProcess == Tokens.FieldSeparate)
            {
                ResetCRNL();
                return true;
            }

            bool bValid;
            // A line break right after a close ends the cell and the row.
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

            return false;
        }
    } // CellParserSeperatorWrapped
} // WelmeLio.Core.TextTable.TableReader.TabularParser.Direct
