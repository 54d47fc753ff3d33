using System;
using System.Collections.Generic;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;

namespace DataApp.Shared.Engine.ExchangeEdit.Interface
{
    /// <summary>
    /// Reads a table one row at a time; OpenSchema comes first.
    /// </summary>
    public interface ISource : IDisposable
    {
        /// <summary>
        /// Size of the source in bytes, zero when unknown.
        /// </summary>
        long Size { get; }

        /// <summary>
        /// Bytes read so far.
        /// </summary>
        long Position { get; }

        ColumnCollection OpenSchema();

        /// <summary>
        /// The cells of the next row, null at the end of the data.
        /// </summary>
        List<string> FetchRowText();
    }
}
