/*
 * Cell totals for one view; filled is derived, so 10 cells with 3 empty give 7 filled.
 */
namespace DataCompare.Engine.AsyncOperations.DocumentAnalyser.Actions.Model
{
    public class DocumentSummary
    {
        public ulong CellCount { get; set; }

        public ulong CellCountFilled => CellCount - CellCountEmpty;

        public ulong CellCountEmpty { get; set; }

        public ulong CellCountDelimiters { get; set; }
    }
}
