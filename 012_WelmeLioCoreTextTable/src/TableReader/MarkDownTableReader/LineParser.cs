using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.TextTable.TableReader.MarkDownTableReader.Direct;
using System.Collections.Generic;
using System.IO;

namespace WelmeLio.Core.TextTable.TableReader.MarkDownTableReader
{
    /// <summary>
    /// Groups the flat stream of cells from the markdown cell parser into rows and HTML-decodes
    /// each cell.
    /// </summary>
    public class LineParser
    {
        /// <summary>
        /// (Mandatory) The markdown cell parser to be used.
        /// </summary>
        private readonly CellParserMarkdown _cellParser;

        /// <summary>
        /// Decodes HTML entities in the cell values.
        /// </summary>
        private readonly HTMLTextDecoder _textDecoder = new HTMLTextDecoder();

        public LineParser( CellParserMarkdown cellParser )
        {
            _cellParser = cellParser;
        }

        /// <summary>
        /// Gets the cell parser.
        /// </summary>
        /// <value>
        /// The cell parser.
        /// </value>
        public CellParserMarkdown CellParser
        {
            get
            {
                return _cellParser;
            }
        }

        public IEnumerable<List<string>> ParseLines( string strFileName )
        {
            // The file is opened with encoding detected from a byte order mark, and it closes only
            // when enumeration ends or the enumerator is disposed.
            using ( StreamReader sr = new StreamReader( strFileName, true ) )
            {
                foreach ( List<string> lstLine in ParseLines( sr ) )
                {
                    yield return lstLine;
                }
            }
        }

        /// <summary>
        /// Parses the lines of a markdown table into lists of decoded cell values.
        /// </summary>
        /// <param name="textReader"></param>
        /// <returns></returns>
        public IEnumerable<List<string>> ParseLines( TextReader textReader )
        {
            int intLine = 0; // zero index
            List<string> lstLine = new List<string>();
            foreach ( string strValue in _cellParser.ProcessCells( textReader ) )
            {
                // The cell parser yields null to mark the end of a row.
                if ( strValue == null )
                {
                    // Each row is yielded as its own list instance, so a caller may keep it.
                    yield return lstLine;
                    lstLine = new List<string>();
                    intLine++;
                    continue;
                }
                lstLine.Add( _textDecoder.Decode( strValue ) );
            }
        }
    }
}
