using WelmeLio.Core.TextTable.Storage.TextStoreEditable;

namespace DataCompare.Engine.Document.Compare.Model
{
    /// <summary>
    /// Pairs a left column with a right column for a comparison; key pairs order and match the
    /// rows.
    /// </summary>
    public class ColumnMap
    {
        public ColumnMap(Column leftColumn, Column rightColumn, bool isKey)
        {
            LeftColumn = leftColumn;
            RightColumn = rightColumn;
            IsKey = isKey;
        }

        public Column LeftColumn { get; }

        public Column RightColumn { get; }

        public bool? IsKey { get; }
    }
}
