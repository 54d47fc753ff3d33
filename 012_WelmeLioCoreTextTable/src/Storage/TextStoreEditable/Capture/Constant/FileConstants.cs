/*
 * Holds the names of the cell-change, row-add and row-delete capture files, plus the write and
 * read buffer sizes, with the read buffer twice the write buffer.
 */
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Constant
{
    internal static class FileConstants
    {
        internal const string CELL_CHANGE_FILE_NAME = "CellChange.dat";
        internal const string ROW_ADD_FILE_NAME = "RowAdd.dat";
        internal const string ROW_DELETE_FILE_NAME = "RowDelete.dat";

        internal const int BUFFER_SIZE_WRITE = 16384; // 16 KB
        internal const int BUFFER_SIZE_READ = 32768; // 32 KB
    }
}
