using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.TextTable.Exceptions;
using WelmeLio.Core.TextTable.TableReader.MarkDownTableReader.Details;
using WelmeLio.Core.TextTable.TableReader.MarkDownTableReader.Direct;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace WelmeLio.Core.TextTable.TableReader.MarkDownTableReader
{
    /// <example>
    /// http://www.markdowntools.com/Tables_In_Markdown.php
    ///
    /// </example>
    public class MarkdownDataReader : IDisposable
    {
        #region Meta-data

        /// <summary>
        /// Reads a markdown table row by row. The header is the first non-empty line before the
        /// dashed separator line.
        /// </summary>
        private bool _bDisposed;

        private TextReader _textReader;

        private readonly CellParserMarkdown _cellParser;

        private LineParser _lineParser;

        private IEnumerator<List<string>> _enumLines;

        private HeaderCollection _hcHeaders;

        private List<string> _astrCurrentLine;

        /// <summary>
        /// The default constructors detect encoding from a byte order mark, fall back to the system
        /// default code page, use a 64 KiB stream buffer and a 131072-character cell limit.
        /// </summary>
        public MarkdownDataReader( string strFileName ) : this( new StreamReader( strFileName, Encoding.Default, true, 65536 ), 131072 )
        {
        }

        public MarkdownDataReader( string strFileName, int maxCellSize ) : this( new StreamReader( strFileName, Encoding.Default, true, 65536 ), maxCellSize )
        {
        }

        /// <summary>
        /// An explicit encoding turns byte order mark detection off.
        /// </summary>
        public MarkdownDataReader( string strFileName, Encoding encFile, int maxCellSize ) : this( new StreamReader( strFileName, encFile, false, 65536 ), maxCellSize )
        {
        }

        public MarkdownDataReader( TextReader textReader ) : this( textReader, 131072 )
        {
        }

        /// <summary>
        /// The zero-based line number.
        /// </summary>
        private int _nLineNumber = -1;

        public MarkdownDataReader( TextReader textReader, int maxCellSize )
        {
            // Parsing is lazy, so nothing is read until the header or a row is first needed.
            _textReader = textReader;
            _cellParser = new CellParserMarkdown( maxCellSize );
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            DisposeObject( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Dispose
        /// </summary>
        protected virtual void DisposeObject( bool bDisposing )
        {
            if ( !_bDisposed )
            {
                if ( bDisposing )
                {
                    if ( _textReader != null )
                    {
                        _textReader.Dispose();
                        _textReader = null;
                    }
                }
            }
            // This is set even on the finalizer path, so a later Dispose does not dispose the
            // reader again.
            _bDisposed = true;
        }

        protected bool Disposed
        {
            get { return _bDisposed; }
        }

        protected void _CheckDisposed()
        {
            if ( _bDisposed )
            {
                throw new ObjectDisposedException( GetType().FullName );
            }
        }

        ~MarkdownDataReader()
        {
            // On the finalizer path the text reader is not touched, since it may already have been
            // finalized.
            DisposeObject( false );
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            Dispose();
        }

        #region Members

        /// <summary>
        /// Gets the line number of the current line.
        /// </summary>
        public int LineNumber
        {
            get
            {
                return _nLineNumber;
            }
        }

        /// <summary>
        /// Gets the first line of a field records that has a break in it.
        /// </summary>
        public HeaderCollection Headers
        {
            get
            {
                EnsureHeader();
                return _hcHeaders;
            }
        }

        /// <summary>
        /// Gets the value from the field record at the nth column.
        /// </summary>
        public string this[int nColumn]
        {
            get { return GetValue( nColumn ); }
        }

        #endregion Members

        #endregion Meta-data

        #region Read operations

        public void ReadHeader()
        {
            EnsureHeader();
        }

        /// <summary>
        /// Reads the next line of a tabular text file with records delimited by a char.
        /// </summary>
        /// <returns>True or false if the end of the file has been reached.</returns>
        public bool Read()
        {
            bool bSuccess = false;
            EnsureHeader();
            if ( ReadNextLine() )
            {
                // The counter starts at -1, so the first data row after the header is line 0.
                // Header and separator lines are not counted.
                _nLineNumber++;
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Gets the name of the field in the specified ordinal position of the table structure.
        /// </summary>
        /// <param name="nColumn">The column.</param>
        /// <returns></returns>
        public string GetName( int nColumn )
        {
            EnsureHeader();
            // This throws if no non-empty line was found, because the headers are still null.
            return _hcHeaders[nColumn].Name;
        }

        /// <summary>
        /// Gets the number of columns in the current line.
        /// </summary>
        public int FieldCount
        {
            get
            {
                // Once a row has been read, the count is that row's width, which can differ from
                // the header count on ragged rows.
                if ( _astrCurrentLine != null )
                {
                    return _astrCurrentLine.Count;
                }
                EnsureHeader();
                return _hcHeaders.Count;
            }
        }

        /// <summary>
        /// Returns the value in the nth record in the current line.
        /// </summary>
        /// <param name="nColumn">The column.</param>
        /// <returns></returns>
        public string GetValue( int nColumn )
        {
            // Do not need to check if column is in range.
            // Runtime Exception[IndexOutOfRangeException] should occur if not.
            return _astrCurrentLine[nColumn];
        }

        /// <summary>
        /// Gets the values of the current line.
        /// </summary>
        public List<string> GetValues()
        {
            // Each line is its own list, so the one returned is not changed by the next Read.
            return _astrCurrentLine;
        }

        /// <summary>
        /// Determines if the value in the specified column is empty.
        /// </summary>
        public bool IsEmpty( int nColumn )
        {
            return GetValue( nColumn ).Length == 0;
        }

        #endregion Read operations

        /// <summary>
        /// Header detection runs once. The first line with any non-empty cell becomes the header,
        /// and reading then skips past the first separator line.
        /// </summary>
        private void EnsureHeader()
        {
            if ( _lineParser == null )
            {
                // Instantiate for the first time.
                _lineParser = new LineParser( _cellParser );
                // The line enumerator is created only once so that header reading and Read share a
                // single position in the stream.
                _enumLines = _lineParser.ParseLines( _textReader ).GetEnumerator();

            }
            if ( _hcHeaders == null )
            {
                // If no separator line exists, this loop consumes the whole input and Read then
                // returns false.
                while ( ReadNextLine() )
                {
                    // The null check means a later non-empty line before the separator cannot
                    // replace the header.
                    if ( _hcHeaders == null && IsLineValid( _astrCurrentLine ) )
                    {
                        _hcHeaders = new HeaderCollection( this, _astrCurrentLine );
                    }
                    // An empty line also counts as a break, because every cell in it, if any, is
                    // blank.
                    if ( IsLineHeaderBreak( _astrCurrentLine ) )
                    {
                        break;
                    }
                }
            }
        }

        private bool ReadNextLine()
        {
            while ( _enumLines.MoveNext() )
            {
                _astrCurrentLine = _enumLines.Current;
                return true;
            }
            return false;
        }

        private bool IsLineHeaderBreak( IEnumerable<string> enumFields )
        {
            foreach ( string strValue in enumFields )
            {
                if ( !IsBreak( strValue ) )
                {
                    return false;
                }
            }
            return true;
        }

        private bool IsLineValid( IEnumerable<string> enumFields )
        {
            foreach ( string strValue in enumFields )
            {
                if ( !string.IsNullOrEmpty( strValue ) )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Null, empty, and strings made only of whitespace, dashes and alignment colons count as
        /// separator cells.
        /// </summary>
        private bool IsBreak( string value )
        {
            if ( string.IsNullOrEmpty( value ) )
            {
                return true;
            }

            for ( int i = 0; i < value.Length; i++ )
            {
                char c = value[i];
                if ( !char.IsWhiteSpace( c ) && c != '-' && c != ':' )
                {
                    return false;
                }
            }
            return true;
        }
    }
}
