using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces
{
    /// <summary>
    /// Provides access for the column views.
    /// </summary>
    public interface IColumnViewCollection : IEnumerable<ColumnView>
    {
        /// <summary>
        /// Number of column views, which may differ from the number of data columns.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets the column view at the given display index.
        /// </summary>
        ColumnView this[int index] { get; }

        /// <summary>
        /// Occurs when a column view changes.
        /// </summary>
        event ColumnViewChangedEventHandler ColumnViewChanged;
    }

}
