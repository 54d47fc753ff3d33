using WelmeLio.Core.TextTable.Storage.TextStoreEditable;

namespace DataCompare.Engine.Document.Compare
{
    /// <summary>
    /// One column of one side of a comparison and the column of the other side it is compared
    /// with; ColumnMappedID is uint.MaxValue for a column without a partner.
    /// </summary>
    public class ColumnCompare
    {
        public ColumnCompare(Column columnView)
            : this(columnView.ID, uint.MaxValue, false)
        {
        }

        public ColumnCompare(Column columnView, Column columnMapped, bool isKey)
            : this(columnView.ID, columnMapped?.ID ?? uint.MaxValue, isKey)
        {
        }

        private ColumnCompare(uint columnViewID, uint columnMappedID, bool isKey)
        {
            ColumnViewID = columnViewID;
            ColumnMappedID = columnMappedID;
            IsKey = isKey;
        }

        public uint ColumnViewID { get; }

        public uint ColumnMappedID { get; }

        public bool IsKey { get; }

        /// <summary>
        /// A column without a partner on the other side.
        /// </summary>
        public bool HasDifference()
        {
            return ColumnMappedID == uint.MaxValue;
        }

        /// <summary>
        /// A copy paired with the given column of the other side.
        /// </summary>
        public ColumnCompare UpdateMapped(Column columnMapped)
        {
            return new ColumnCompare(ColumnViewID, columnMapped?.ID ?? uint.MaxValue, IsKey);
        }
    }
}
