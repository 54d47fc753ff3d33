using System.Collections.Generic;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.DynamicTable.Events;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.Interfaces
{
  /// <summary>
  /// Provides access to the records or rows of the report source.
  /// </summary>
  public interface IRowCollection : IEnumerable<Row>, IIdenifiableCollection<ulong,Row>
  {
    /// <summary>
    /// Gets the number of rows in the collection.
    /// </summary>
    int Count{get;}

    /// <summary>
		/// Gets the indexed row from the collection.
		/// </summary>
		/// <param name="index">The zero relative index of the row to get.</param>
    Row this[int index] { get;}

    /// <summary>
    /// Called whan the row collection has a change.
    /// </summary>
    event RowChangeEventHandler RowChange;
  }
}
