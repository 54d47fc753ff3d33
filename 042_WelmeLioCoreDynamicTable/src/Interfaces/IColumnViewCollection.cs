using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.DynamicTable.Events;
using WelmeLio.Core.DynamicTable.ReportSource.Views;

namespace WelmeLio.Core.DynamicTable.Interfaces
{
  /// <summary>
  /// Ordered columns of a view, raising ColumnViewChanged on any change.
  /// </summary>
  public interface IColumnViewCollection : IEnumerable<ColumnView>
  {
    /// <summary>
    /// Gets the number of columns in the collection.
    /// </summary>
    int Count{get;}

    /// <summary>
		/// Gets the indexed column from the collection.
		/// </summary>
    ColumnView this[int index] { get;}

    /// <summary>
    /// Called when the view collection is changed.
    /// </summary>
    event ColumnViewChangedEventHandler ColumnViewChanged;
  }
}
