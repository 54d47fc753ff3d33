/*
 * Adds to cell parsing counts of carriage returns and newlines within rows and within cells, and a
 * trailing-line flag.
 */
namespace WelmeLio.Core.TextTable.TableReader.TabularParser.Interface
{
    public interface ICellParserLine : ICellParser
    {
        int RowCRCount { get; }
        int RowNLCount { get; }
        int CellCRCount { get; }
        int CellNLCount { get; }
        bool TrailingLine { get; }
    }
}
