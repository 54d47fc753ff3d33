using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Details;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Interface;

namespace WelmeLio.Core.TextTable.TableReader.TabularParser
{
    /// <summary>
    /// Reads a delimited or fixed-width text table row by row through a cell parser. With a header
    /// the first line names the columns; without one the columns are numbered and the first line is
    /// the first row.
    /// </summary>
    public class TextDataReader : IDisposable
    {
        private bool _bDisposed;

        private TextReader _textReader;

        private readonly ICellParser _cellParser;

        private readonly bool _bHasHeader;

        private IEnumerator<List<string>> _enumLines;

        private HeaderCollection _hcHeaders;

        private List<string> _astrCurrentLine;

        /// <summary>
        /// Set when the first line was read to number the columns and is still to be returned by
        /// Read.
        /// </summary>
        private bool _bLinePending;

        public TextDataReader( string strFileName, ICellParser cellParser, bool bHasHeader )
            : this( new StreamReader( strFileName, Encoding.Default, true, 65536 ), cellParser, bHasHeader )
        {
        }

        public TextDataReader( TextReader textReader, ICellParser cellParser )
            : this( textReader, cellParser, false )
        {
        }

        public TextDataReader( TextReader textReader, ICellParser cellParser, bool bHasHeader )
        {
            // Parsing is lazy, so nothing is read until the header or a row is first needed.
            _textReader = textReader;
            _cellParser = cellParser;
            _bHasHeader = bHasHeader;
        }

        public void Dispose()
        {
            if ( !_bDisposed && _textReader != null )
            {
                _textReader.Dispose();
                _textReader = null;
            }
            _bDisposed = true;
        }

        /// <summary>
        /// Gets the column headers, read or numbered from the first line.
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
        /// Gets the value from the current line at the nth column.
        /// </summary>
        public string this[int nColumn]
        {
            get { return GetValue( nColumn ); }
        }

        /// <summary>
        /// Gets the number of columns in the current line, or of the headers before the first Read.
        /// </summary>
        public int FieldCount
        {
            get
            {
                if ( _astrCurrentLine != null && !_bLinePending )
                {
                    return _astrCurrentLine.Count;
                }
                EnsureHeader();
                return _hcHeaders.Count;
            }
        }

        /// <summary>
        /// Shows whether the input ended with a line break after the last row.
        /// </summary>
        public bool HadTrailingLine
        {
            get { return ( _cellParser as ICellParserLine )?.TrailingLine ?? false; }
        }

        /// <summary>
        /// Reads the next line.
        /// </summary>
        /// <returns>False once the end of the text has been reached.</returns>
        public bool Read()
        {
            EnsureHeader();
            if ( _bLinePending )
            {
                _bLinePending = false;
                return true;
            }
            return ReadNextLine();
        }

        /// <summary>
        /// Returns the value in the nth column of the current line.
        /// </summary>
        public string GetValue( int nColumn )
        {
            return _astrCurrentLine[nColumn];
        }

        /// <summary>
        /// Gets the values of the current line; each line is its own list.
        /// </summary>
        public List<string> GetValues()
        {
            return _astrCurrentLine;
        }

        private void EnsureHeader()
        {
            if ( _hcHeaders != null )
            {
                return;
            }
            if ( _bDisposed )
            {
                throw new ObjectDisposedException( GetType().FullName );
            }

            _enumLines = new LineParser( _cellParser ).ParseLines( _textReader ).GetEnumerator();
            if ( !ReadNextLine() )
            {
                _hcHeaders = new HeaderCollection( this, 0 );
            }
            else if ( _bHasHeader )
            {
                _hcHeaders = new HeaderCollection( this, _astrCurrentLine );
                _astrCurrentLine = null;
            }
            else
            {
                _hcHeaders = new HeaderCollection( this, _astrCurrentLine.Count );
                _bLinePending = true;
            }
        }

        private bool ReadNextLine()
        {
            if ( _enumLines.MoveNext() )
            {
                _astrCurrentLine = _enumLines.Current;
                return true;
            }
            return false;
        }
    }
}
