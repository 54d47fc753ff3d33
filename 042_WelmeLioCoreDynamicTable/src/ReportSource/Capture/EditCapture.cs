/*
 * Records a table's edits during a capture so they can be undone. The constructor subscribes to
 * column, row and cell events, and the handlers keep one column snapshot, the added rows, the
 * deleted rows with their indices, and prior cell values. EndCapture unsubscribes and must come
 * before ReverseChanges, which replays the record inside a fresh table capture and returns that
 * capture's result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using WelmeLio.Core.DynamicTable.Events;
using WelmeLio.Core.DynamicTable.Interfaces;

namespace WelmeLio.Core.DynamicTable.ReportSource.Capture
{
  public class EditCapture
  {
    #region Fields
    private readonly Table _tblMonior;
    private readonly CellCapture _ccCellChanges;
    /// <summary>
    /// Null until the first column edit starts, and only that first copy is kept, so reversal
    /// restores the columns as they were before any edit.
    /// </summary>
    private ColumnCollection _ccSnapShot;
    private List<Row> _lstRowsAdded;
    private List<rowCapture> _lstRowsDeleted;
    /// <summary>
    /// Counts the column snapshot and each row push; cell changes are counted through
    /// CellCapture.Count instead.
    /// </summary>
    private int _intChangeCount = 0;
    /// <summary>
    /// True from construction until EndCapture clears it, and never set back, so ReverseChanges
    /// only works after capture has ended.
    /// </summary>
    private bool _bCapturing = true;
    #endregion

    internal EditCapture(Table csMonior)
    {
      _tblMonior = csMonior;
      _ccCellChanges = new CellCapture();
      _tblMonior.Columns.EditStarted += Columns_EditStarted;
      _tblMonior.Columns.EditCompleted += Columns_EditCompleted;
      _tblMonior.Rows.RowChange += Row_Changed;
      _tblMonior.Rows.RowBlockChange += Row_BlockChange;
      _tblMonior.Cells.CellChanged += Cells_CellChanged;
    }

    public int ChangeCount
    {
      get { return _intChangeCount + _ccCellChanges.Count; }
    }

    #region Methods - Public
    public EditCapture ReverseChanges()
    {
      if (_bCapturing)
      {
        throw new ReadOnlyException("Capture is still in progress.");
      }
      EditCapture csBackOut = null;
      try
      {
        // The flag stays set for the whole replay and is cleared in finally even if a step throws.
        _tblMonior.ReversingChanges = true;
        _tblMonior.BeginCapture();
        if (_ccSnapShot != null)
        {
          try
          {
            // BeginEdit and EndEdit in finally keep the column edit bracket balanced even if
            // SetFrom throws.
            _tblMonior.Columns.BeginEdit();
            _tblMonior.Columns.SetFrom(_ccSnapShot);
          }
          finally
          {
            _tblMonior.Columns.EndEdit();
          }
        }
        if (_ccCellChanges.Count > 0)
        {
          _tblMonior.Cells.CaptureApply(_ccCellChanges);
        }
        if (_lstRowsAdded != null)
        {
          _tblMonior.Rows.RemoveBlock(_lstRowsAdded, false);
        }
        if (_lstRowsDeleted != null)
        {
          for (int intIdx = _lstRowsDeleted.Count - 1; intIdx >= 0; intIdx--)
          {
            rowCapture rowRecreate = _lstRowsDeleted[intIdx];
            // Rows are reinserted in reverse of the order they were deleted at their recorded indices;
            // changing this order would shift the positions.
            _tblMonior.Rows.Insert(rowRecreate.Index, rowRecreate.Row);
          }
        }
        // Closes the capture begun above; it holds the changes this reversal made.
        csBackOut = _tblMonior.EndCapture();
      }
      finally
      {
        _tblMonior.ReversingChanges = false;
      }
      return csBackOut;
    }
    #endregion

    #region Methods - Internal
    internal void EndCapture()
    {
      // The guard makes a second call do nothing, so the handlers are not removed twice.
      if (_bCapturing)
      {
        _bCapturing = false;
        _tblMonior.Columns.EditStarted -= Columns_EditStarted;
        _tblMonior.Columns.EditCompleted -= Columns_EditCompleted;
        _tblMonior.Rows.RowChange -= Row_Changed;
        _tblMonior.Rows.RowBlockChange -= Row_BlockChange;
        _tblMonior.Cells.CellChanged -= Cells_CellChanged;
      }
    }

    public bool HasColumns()
    {
      return _ccSnapShot != null;
    }

    public bool HasRows()
    {
      // The lists are only created on the first push, so a non-null list is never empty.
      if (_lstRowsAdded != null)
      {
        return true;
      }

      return _lstRowsDeleted != null;
    }

    public bool HasCells()
    {
      return _ccCellChanges.Count > 0;
    }
    #endregion

    #region Event Handling
    private void Columns_EditStarted(object sender, EventArgs e)
    {
      // Only the first EditStarted copies the columns and counts a change; three column edits
      // still add just 1 to ChangeCount.
      if (_ccSnapShot == null)
      {
        _ccSnapShot = _tblMonior.CopyColumns();
        _intChangeCount++;
      }
    }

    private void Columns_EditCompleted(object sender, EventArgs e)
    {
    }

    private void Row_Changed(IRowCollection sender, RowChangeEventArgs e)
    {
      switch (e.Change)
      {
        case RowChangeType.Added:
          PushRowAdded(e.Row);
          break;
        case RowChangeType.Removing:
          // The index is stored with the row so the reversal can reinsert the row at that
          // position.
          PushRowDeleted(e.Index, e.Row);
          break;
        case RowChangeType.Clearing:
          // Clearing is raised before removal, so each row's index can still be read from the
          // collection. Highest index first, so the reversal reinserts the lowest index first.
          foreach (Row rowRemove in sender.Reverse())
          {
            PushRowDeleted(sender.GetIndex(rowRemove), rowRemove);
          }
          break;
      }
    }

    private void Row_BlockChange(IRowCollection sender, RowBlockChangeEventArgs e)
    {
      // Other block change types are not recorded here.
      if (e.Change == RowBlockChangeType.Removing)
      {
        // Highest index first, so the reversal reinserts the lowest index first.
        foreach (Row rowRemove in e.Rows.OrderByDescending(rowSort => sender.GetIndex(rowSort)))
        {
          PushRowDeleted(sender.GetIndex(rowRemove), rowRemove);
        }
      }
    }

    private void Cells_CellChanged(ICellCollection sender, CellChangedEventArgs e)
    {
      switch (e.Change)
      {
        // An added cell is stored with null, while a changed or deleted cell stores its old value,
        // so the capture holds each cell's value from before the change.
        case CellChangedType.Added:
          _ccCellChanges.CaptureAdd(e.CellID, null);
          break;
        case CellChangedType.Changed:
        case CellChangedType.Deleted:
          _ccCellChanges.CaptureAdd(e.CellID, e.OldValue);
          break;
      }
    }

    private void PushRowAdded(Row rowUpdate)
    {
      if (_lstRowsAdded == null)
      {
        // Created lazily on the first push, which lets HasRows test for null.
        _lstRowsAdded = new List<Row>();
      }
      _lstRowsAdded.Add(rowUpdate);
      _intChangeCount++;
    }

    private void PushRowDeleted(int intIndex, Row rowDelete)
    {
      if (_lstRowsDeleted == null)
      {
        _lstRowsDeleted = new List<rowCapture>();
      }
      _lstRowsDeleted.Add(new rowCapture(intIndex, rowDelete));
      _intChangeCount++;
    }
    #endregion

    #region Struct - Row
    /// <summary>
    /// Pairs a deleted row with the index it held when removed, so ReverseChanges can reinsert it
    /// there.
    /// </summary>
    private struct rowCapture
    {
      public int Index;
      public Row Row;

      public rowCapture(int index, Row row)
      {
        Index = index;
        Row = row;
      }
    }
    #endregion
  }
}
