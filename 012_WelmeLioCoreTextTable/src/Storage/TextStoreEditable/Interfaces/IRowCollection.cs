using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events;
using System.Collections.Generic;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces
{
    /// <summary>
    /// Represents a collection of rows in a report,<see cref="Row"/>.
    /// </summary>
    public interface IRowCollection : IEnumerable<Row>, IIdenifiableCollection<ulong, Row>
    {
        /// <summary>
        /// Gets the row at the specified index.
        /// </summary>
        Row this[int index] { get; }

        /// <summary>
        /// Gets the number of rows in the report.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets the row with the specified ID.
        /// </summary>
        /// <param name="rowID">The row ID.</param>
        Row FindID(ulong rowID);

        /// <summary>
        /// Raised in pairs such as Adding then Added, or Removing then Removed, so handlers can act
        /// before and after a change.
        /// </summary>
        event RowChangeEventHandler RowChange;
    }
}
