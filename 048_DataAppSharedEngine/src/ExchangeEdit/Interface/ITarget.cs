using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace DataApp.Shared.Engine.ExchangeEdit.Interface
{
    /// <summary>
    /// Writes a table one row at a time: Open, WriteRow for each row, then Close.
    /// </summary>
    public interface ITarget
    {
        void Open(IColumnCollection columns);

        void WriteRow(IColumnCollection columns, Row row);

        /// <summary>
        /// complete is false when the writing stopped early.
        /// </summary>
        void Close(IColumnCollection columns, bool complete);
    }
}
