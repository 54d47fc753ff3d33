/*
 * Pairs a cell ID with its string value in one captured cell change.
 */
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Model
{
    internal struct CellRec
    {
        public ulong CellID;
        public string Value;
    }
}
