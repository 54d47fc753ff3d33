using WelmeLio.Core.TextTable.Storage.TextStoreEditable;

namespace DataCompare.Engine.Document.Compare
{
    /// <summary>
    /// One line of a comparison: the left row and the right row shown on it; an ID is
    /// ulong.MaxValue on the side that has no row.
    /// </summary>
    public class RowCompare
    {
        public RowCompare(Row rowLeft, Row rowRight)
        {
            RowLeftID = rowLeft?.ID ?? ulong.MaxValue;
            RowRightID = rowRight?.ID ?? ulong.MaxValue;
        }

        public ulong RowLeftID { get; internal set; }

        public ulong RowRightID { get; internal set; }

        /// <summary>
        /// A row found on one side only.
        /// </summary>
        public bool HasDifference()
        {
            return RowLeftID == ulong.MaxValue || RowRightID == ulong.MaxValue;
        }

        public ulong ResolveID(bool left)
        {
            return left ? RowLeftID : RowRightID;
        }
    }
}
