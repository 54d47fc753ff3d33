using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.DynamicTable.Events;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.Interfaces
{
  /// <summary>
  /// Provides access to the columns of a report source.
  /// </summary>
  public interface IColumnCollection : IEnumerable<Column>
  {
    /// <summary>
    /// Gets the number of columns in the collection.
    /// </summary>
    int Count { get;}           

    /// <summary>
    /// Gets the indexed column from the collection.
    /// </summary>
    Column this[int index] { get;}

    /// <summary>
    /// Gets the column by its name.
    /// </summary>
    /// <param name="name">The name of the column to find.</param>
    Column this[string name] { get;}

    /// <summary>
    /// Determines whether the column is part of the collection.
    /// </summary>
    /// <param name="colFind">The column to look for.</param>
    bool Contains(Column colFind);

    /// <summary>
    /// Finds a column through a ID search.
    /// When editing and sorting columns unsing pointers is not an option.
    /// </summary>
    Column FindID(uint uintID);


    /// <summary>
    /// Raised when any columns in the collection are added, removed or changed.
    /// </summary>
    event ColumnChangeEventHandler ColumnChange;
  }
}
