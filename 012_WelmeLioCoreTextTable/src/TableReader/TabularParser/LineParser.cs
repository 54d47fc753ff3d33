using System.Collections.Generic;
using System.IO;
using WelmeLio.Core.TextTable.Shared;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Direct;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Helper;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Interface;

namespace WelmeLio.Core.TextTable.TableReader.TabularParser
{
    /// <summary>
    /// Groups the cell stream from an ICellParser into lines. The parser marks each line end with a
    /// null cell.
    /// </summary>
    public class LineParser
    {
        private readonly ICellParser _cellParser;

        #region .Ctor

        /// <summary>
        /// Trims unwanted corner Token Characters
        /// </summary>
        public LineParser(DelimeterSet tokenSet) : this(CellParserFactory.FromTokenSet(tokenSet)) {}

        public LineParser(DelimeterSet tokenSet, int maxCellSize) : this(CellParserFactory.FromTokenSet(tokenSet, maxCellSize)) {}

        public LineParser(IEnumerable<int> enumColumnPositions)
            : this(new CellParserFixedWidth(enumColumnPositions)) {}

        public LineParser(ICellParser cellParser) {
            _cellParser = cellParser;
        }

        #endregion .Ctor

        #region Properties

        public ICellParser CellParser {
            get {
                return _cellParser;
            }
        }

        #endregion Properties

        #region Interface

        /// <summary>
        /// Provides a list of <see cref="List{String}" /> of lines,
        /// each represented by a <see cref="List{String}" /> of cells.
        /// </summary>
        public IEnumerable<List<string>> ParseLines(string strFileName) {
            // Encoding is detected from byte order marks; the reader is closed once enumeration
            // finishes or is abandoned.
            using(var stReader = new StreamReader(strFileName, true)) {
                foreach(var lstLine in ParseLines(stReader))
                    yield return lstLine;
            }
        }

        /// <summary>
        /// Provides a list of <see cref="List{String}" /> of lines,
        /// each represented by a <see cref="List{String}" /> of cells.
        /// </summary>
        /// <param name="textReader"><see cref="TextReader" /></param>
        public IEnumerable<List<string>> ParseLines(TextReader textReader) {
            // Counts lines but is never read.
            var intLine = 0;
            var lstLine = new List<string>();

            foreach(var strCell in _cellParser.ProcessCells(textReader)) {
                if(strCell == null) {
                    // Each line is yielded as its own list instance, so callers may keep it.
                    // Cells after the last null are never yielded.
                    yield return lstLine;
                    lstLine = new List<string>();
                    intLine++;
                }
                else
                    lstLine.Add(strCell);
            }
        }

        #endregion Interface
    }
}
