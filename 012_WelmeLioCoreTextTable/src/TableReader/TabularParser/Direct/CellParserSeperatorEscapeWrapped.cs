/*
 * Splits separator-delimited text into cells where FieldOpen and FieldClose wrap text that may
 * hold separators and line breaks, and an escape character keeps a following special character as
 * text. ProcessCells passes each character to the current state: StateOpen for unwrapped text,
 * StateInCell inside a wrap, and StateInEscape or StateInCellEscape for the character after an
 * escape outside or inside a wrap. The wrap characters are never stored, and a wrap may open
 * anywhere in a cell, so wrapped and unwrapped parts join: with '"' and ',', "\"a,b\"c,d\n" gives
 * "a,bc", "d", null.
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
    public class CellParserSeperatorEscapeWrapped : CellParserDelimeter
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
        public CellParserSeperatorEscapeWrapped(DelimeterSet tokenSet)
            : base(tokenSet)
        { }

        /// <summary>
        /// Constructors.
        /// </summary>
        /// <param name="tokenSet"></param>
        public CellParserSeperatorEscapeWrapped(DelimeterSet tokenSet, int maxCellSize)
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

                        // Only a cell ended by a line break outside a wrap closes the row.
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

            // A wrap left open at end of input still yields its text, so "\"ab" gives "ab". An
            // open or escape with nothing after it adds no text, so "\"" alone yields nothing.
            if (_sbCell.Length > 0 || _intCellCount > 0)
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
            else if(cProcess == Tokens.FieldOpen)
                _charProcDelegate = StateInCell;
            else if (cProcess == Tokens.EscapeCharacter)
                _charProcDelegate = StateInEscape;
            else
            {
                // An unwrapped, unescaped line break ends the cell and the row. The second
                // character of a CR LF pair returns false and adds nothing.
                bool bValid;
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

        private bool StateInCell(char cProcess)
        {
            // Inside a wrap, separators, CR and LF are appended as text without calling
            // ProcessCRNL, so they neither end the cell nor get counted.
            if (cProcess == Tokens.FieldClose)
                _charProcDelegate = StateOpen;
            else if (cProcess == Tokens.EscapeCharacter)
                _charProcDelegate = StateInCellEscape;
            else
                _sbCell.Append(cProcess);

            return false;
        }

        private bool StateInCellEscape(char cProcess)
        {
            // Inside a wrap, only the escape, open and close characters are taken alone. Anything
            // else keeps the escape too, so "\," stays as those two characters here.
            if (cProcess == Tokens.EscapeCharacter ||
                cProcess == Tokens.FieldOpen ||
                cProcess == Tokens.FieldClose)
                _sbCell.Append(cProcess);
            else
            {
                _sbCell.Append(Tokens.EscapeCharacter);
                _sbCell.Append(cProcess);
            }

            _charProcDelegate = StateInCell;
            return false;
        }

        private bool StateInEscape(char cProcess)
        {
            // Outside a wrap, the escape also covers the separator and line breaks, which would
            // otherwise end the cell.
            if (cProcess == Tokens.EscapeCharacter ||
                cProcess == Tokens.FieldSeparate ||
                cProcess == Tokens.FieldOpen ||
                cProcess == Tokens.FieldClose ||
                cProcess == ParserConstants.CR ||
                cProcess == ParserConstants.NL)
                _sbCell.Append(cProcess);
            else
            {
                _sbCell.Append(Tokens.EscapeCharacter);
                _sbCell.Append(cProcess);
            }            
            
            _charProcDelegate = StateOpen;
            return false;
        }
    } // CellParserSeperatorEscapeWrapped
} // WelmeLio.Core.TextTable.TableReader.TabularParser.Direct
