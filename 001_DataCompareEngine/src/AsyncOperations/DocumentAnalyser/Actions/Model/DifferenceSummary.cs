/*
 * Counts of differing columns, rows and single cells, with cell totals for the differing columns
 * and rows.
 */
namespace DataCompare.Engine.AsyncOperations.DocumentAnalyser.Actions.Model
{
    public class DifferenceSummary
    {
        public int ColumnCount {  get; set; }
        public int ColumnCellCount { get; set; }

        public int RowCount { get; set; }
        public int RowCellCount { get; set; }

        public int CellCount { get; set; }
    }
}
