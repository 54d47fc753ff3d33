using System.Collections.Generic;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataTools.WPFGUI.Model
{
  /// <summary>
  /// One column of a source table, as a list entry.
  /// </summary>
  public class ColumnItem
  {
    public ColumnItem(IDataColumn column)
    {
      Column = column;
    }

    public IDataColumn Column { get; }

    public string Name => Column.Name;

    public override string ToString() => Column.Name;
  }

  /// <summary>
  /// The columns of a source table as list entries, optionally in column order.
  /// </summary>
  public class ColumnItemCollection : BoundCollection<ColumnItem>
  {
    private IDataColumnCollection _sourceColumns;

    public ColumnItemCollection(bool sort)
    {
      if (sort)
      {
        SortComparer = Comparer<ColumnItem>.Create((x, y) => x.Column.Ordinal.CompareTo(y.Column.Ordinal));
      }
    }

    /// <summary>
    /// Setting a new source reloads the entries; null empties the list.
    /// </summary>
    public IDataColumnCollection SourceColumns
    {
      get { return _sourceColumns; }
      set
      {
        if (!object.Equals(_sourceColumns, value))
        {
          _sourceColumns = value;
          var items = new List<ColumnItem>();
          if (_sourceColumns != null)
          {
            foreach (IDataColumn column in _sourceColumns)
              items.Add(new ColumnItem(column));
          }
          Load(items);
        }
      }
    }
  }
}
