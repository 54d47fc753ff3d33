/*
 * Splits markdown table text into a stream of cell strings, yielding null after each line to mark
 * the end of a row. ProcessCells reads characters through the base buffer and hands each one to
 * the current state delegate. StateOpen runs until the first '|' of a line, then StateInCell ends
 * a cell at each '|' and returns to StateOpen at a line break. A delegate returning true means
 * _sbCell holds a finished cell, and _bCloseRecord asks the loop to emit the row marker.
 */
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.Parsing.Constant;
using WelmeLio.Core.TextTable.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace WelmeLio.Core.TextTable.TableReader.MarkDownTableReader.Direct
{
    /// <summary>
    /// Implements a parser that parses markdown table text character by character.
    /// </summary>
    public class CellParserMarkdown : CellParser
    {
        #region Meta-Data

        private readonly int _maxCellSize;

        private ProcessCharDelegate _charProcDelegate;

        private int _intCellCount;

        /// <summary>
        /// Close the record.
        /// </summary>
        private bool _bCloseRecord;

        /// <summary>
        /// Stores the <see cref="Char"/> value that delimits the data fields.
        /// </summary>
        public const char COLUMN_SEPERATOR = '|';

        /// <summary>
        /// Stores the <see cref="Char"/> value that makes up the header separator line.
        /// </summary>
        public const char HEADER_SEPERATOR = '-';

        private readonly StringBuilder _sbCell = new StringBuilder();

        private delegate bool ProcessCharDelegate( char cProcess );

        public CellParserMarkdown()
        {
            _maxCellSize = 131072;
        }

        public CellParserMarkdown( int maxCellSize )
        {
            _maxCellSize = ParserConstants.CleanMaxCellSizeChars( maxCellSize );
        }

        #endregion Meta-Data

        #region Processor parse processing

        public override IEnumerable<string> ProcessCells( TextReader textReader )
        {
            InitState();
            _sbCell.Length = 0;
            _intCellCount = 0;
            _bCloseRecord = false;

            _charProcDelegate = StateOpen;

            char cNext = ReadChar( textReader );
            while ( BufferValid )
            {
                if ( cNext != '\x0000' ) // avoid null bytes
                {
                    if ( cNext == unchecked((char)-1) )
                    {
                        cNext = '\xFFFD';
                    }
                    // The size check runs before the character is added, so a cell can grow to one
                    // character past _maxCellSize before the next character throws.
                    if ( _sbCell.Length > _maxCellSize )
                    {
                        throw new MaxCellSizeException( string.Format( "{0} encountered a cell over {1} characters", this.GetType().Name, _maxCellSize ), _sbCell.Length );
                    }
                    if ( _charProcDelegate( cNext ) )
                    {
                        _sbCell.RTrim( char.IsWhiteSpace );
                        yield return _sbCell.ToString();
                        _sbCell.Length = 0;
                        _intCellCount++;
                    }
                    if ( _bCloseRecord )
                    {
                        _bCloseRecord = false;
                        yield return null;
                        _intCellCount = 0;
                    }
                }
                cNext = ReadChar( textReader );
            }
            // Text left when input ends without a line break becomes the last cell. A final null
            // closes the row only if it held a cell, so input ending in a line break yields no
            // extra empty row.
            if ( _sbCell.Length > 0 )
            {
                if ( _sbCell.EndsWith( COLUMN_SEPERATOR ) )
                {
                    _sbCell.Length -= 1;
                }
                yield return _sbCell.ToString();
                _sbCell.Length = 0;
                _intCellCount++;
            }
            // If the file ends with a null line feed
            // then instead of returning a 0 length line
            // Return a null line.
            if ( _intCellCount > 0 )
            {
                yield return null;
            }
        }

        private bool StateOpen( char cProcess )
        {
            if ( cProcess == COLUMN_SEPERATOR )
            {
                _charProcDelegate = StateInCell;
                return false;
            }
            bool bValid;
            if ( ProcessCRNL( cProcess, out bValid ) )
            {
                // A line break before any '|' ends the row: text read so far becomes a single
                // cell, while a blank line yields no cell but still a row marker.
                if ( bValid )
                {
                    _bCloseRecord = true;
                    return ( _sbCell.Length > 0 );
                }
                return false;
            }
            _sbCell.Append( cProcess );
            return false;
        }

        /// <summary>
        /// For "| a | b |\n", the space before 'a' is dropped, "a " ends at '|' and is trimmed to
        /// "a", and "b" is handled the same way. The closing '|' followed by '\n' leaves _sbCell
        /// empty, so the row yields "a", "b", null.
        /// </summary>
        private bool StateInCell( char cProcess )
        {
            if ( cProcess == COLUMN_SEPERATOR )
            {
                // The '|' bypasses ProcessCRNL, so the line-break state is cleared here; otherwise
                // a '\r' before and a '\n' after the separator would be taken as one CRLF pair.
                ResetCRNL();
                return true;
            }
            bool bValid;
            if ( ProcessCRNL( cProcess, out bValid ) )
            {
                if ( bValid )
                {
                    _charProcDelegate = StateOpen;
                    _bCloseRecord = true;
                    return ( _sbCell.Length > 0 );
                }
                return false;
            }
            // Leading whitespace is skipped, and a run of whitespace keeps only its first
            // character, so "a   b" is stored as "a b".
            if ( char.IsWhiteSpace( cProcess ) )
            {
                // Trim Left ---
                if ( _sbCell.Length == 0 || _sbCell.EndsWithAny( char.IsWhiteSpace ) )
                {
                    return false;
                }
            }
            _sbCell.Append( cProcess );
            return false;
        }

        #endregion Processor delimited parse processing
    }
}
