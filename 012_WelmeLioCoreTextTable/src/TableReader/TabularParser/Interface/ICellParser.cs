using System.Collections.Generic;
using System.IO;

namespace WelmeLio.Core.TextTable.TableReader.TabularParser.Interface
{
    /// <summary>
    /// Represents the primary logic for parsing a tabular text file into
    /// a collection of textual cells consisting of a collection of
    /// strings representing each cell.
    /// </summary>
    public interface ICellParser
    {
        /// <summary>
        /// Reads the whole reader and yields each cell's text in turn.
        /// </summary>
        IEnumerable<string> ProcessCells(TextReader textReader);
    }
}
