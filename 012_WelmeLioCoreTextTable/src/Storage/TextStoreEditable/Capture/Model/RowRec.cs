/*
 * Pairs a row index with a row ID in one captured row record.
 */
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Model
{
    internal struct RowRec
    {
        public int Index;
        public ulong RowID;
    }
}
