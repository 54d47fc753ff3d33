/*
 * Walks a rectangular range of a cell source with one shared cursor and reads or writes the value
 * under it. The range is the whole source, or a given rect clipped to it. The cursor starts Empty,
 * so IsValid is false until MoveFirst, MoveLast or Position places it. Stepping is row-major and
 * either ends at Empty or, with Wrap, jumps to the opposite corner; Cells and CellValues move that
 * same cursor.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.CellOperation
{
  public class CellIterator : ICellIterator
  {
    private readonly ICellSource _rsSource;

    private readonly CellRect _crBounds;
    private bool _bWrap;

    /// <summary>
    /// Empty means there is no current cell, and MoveNext and MovePrevious do nothing while the
    /// cursor holds it.
    /// </summary>
    private Cell _cellCurrent = Cell.Empty;

    public CellIterator(ICellSource rsSource)
    {
      _rsSource = rsSource;
      _crBounds = new CellRect(rsSource);
    }

    public CellIterator(ICellSource rsSource, CellRect crBounds)
    {
      _rsSource = rsSource;
      _crBounds = crBounds.ClipTo(rsSource);
    }

    public ICellSource Source
    {
      get { return _rsSource; }
    }

    ///<summary>
    /// The bounds that limit the operation..
    ///</summary>
    public CellRect Bounds
    {
      get { return _crBounds; }
    }

    ///<summary>
    /// If we are at the end of the collection move to the first item and continue for ever.
    ///</summary>
    public bool Wrap
    {
      get { return _bWrap; }
      set { _bWrap = value; }
    }

    public ICell Position
    {
      get { return _cellCurrent; }
      // Each coordinate is clamped into the bounds rather than rejected: with columns 2..5 and
      // rows 0..9, (7,-3) becomes (5,0), and Cell.Empty becomes the top-left corner.
      set { _cellCurrent = _crBounds.WithIn(value);}
    }

    public Column Column
    {
      get { return _rsSource.Columns[_cellCurrent.Column]; }
    }

    public object Value
    {
      get { return _rsSource[_cellCurrent.Row,_cellCurrent.Column]; }
      set { _rsSource[_cellCurrent.Row, _cellCurrent.Column] = value; }
    }

    public string FormatedValue
    {
      get { return _rsSource.GetFormatedValue(_cellCurrent.Row, _cellCurrent.Column); }
      set { _rsSource.SetTextValue(_cellCurrent, value); }
    }

    /// <summary>
    /// Restarts from the first cell and moves the shared cursor. Without Wrap the cursor is Empty
    /// afterwards; with Wrap the loop stops once the cursor wraps back to the first cell.
    /// </summary>
    public IEnumerable<ICell> Cells()
    {
      MoveFirst();
      while(IsValid())
      {
        // Position boxes the struct, so each yielded cell is a copy that keeps its coordinates
        // after the cursor moves on.
        yield return Position;
        MoveNext();
        // With Wrap, MoveNext returns to the top-left after the last cell, so this check stops
        // after one full pass instead of looping forever.
        if(_bWrap && _cellCurrent.Column == _crBounds.LeftColumn && _cellCurrent.Row == _crBounds.TopRow)
          break;
      }
    }

    public IEnumerable<TValue> CellValues<TValue>()
    {
      MoveFirst();
      while (IsValid())
      {
         object objValue = Value;
        // Values of another type, and nulls, are skipped, but the cursor still advances.
        if(objValue is TValue)
          yield return (TValue) objValue;
        MoveNext();
        if(_bWrap && _cellCurrent.Column == _crBounds.LeftColumn && _cellCurrent.Row == _crBounds.TopRow)
          break;
      }
    }

    public bool IsValid()
    {
      return _crBounds.Contains(_cellCurrent);
    }

    public void MoveFirst()
    {
      _cellCurrent.Column = _crBounds.LeftColumn;
      _cellCurrent.Row = _crBounds.TopRow;
    }

    public void MoveNext()
    {
      if(_cellCurrent.IsEmpty)
        return;

      // This is a row-major step: with columns 1..3 and rows 0..1, (3,0) goes to (1,1), and (3,1)
      // goes to Empty, or back to (1,0) with Wrap.
      _cellCurrent.Column ++;
      
      if (_cellCurrent.Column > _crBounds.RightColumn)
      {
        _cellCurrent.Column = _crBounds.LeftColumn;
        _cellCurrent.Row++;
      }

      if(_cellCurrent.Row > _crBounds.BottomRow)
      { 
        if (_bWrap)
        {
          _cellCurrent.Column = _crBounds.LeftColumn;
          _cellCurrent.Row = _crBounds.TopRow;
          return;
        }
        _cellCurrent = Cell.Empty;
      }
    }

    public void MovePrevious()
    {
      if(_cellCurrent.IsEmpty)
        return;

      _cellCurrent.Column--;

      if(_cellCurrent.Column < _crBounds.LeftColumn)
      {
        _cellCurrent.Column = _crBounds.RightColumn;
        _cellCurrent.Row--;
      }

      if(_cellCurrent.Row < _crBounds.TopRow)
      { 
        if (_bWrap)
        {
          _cellCurrent.Column = _crBounds.RightColumn;
          _cellCurrent.Row = _crBounds.BottomRow;
          return;
        }
        _cellCurrent = Cell.Empty;
      }
    }

    public void MoveLast()
    {
      _cellCurrent.Column = _crBounds.RightColumn;
      _cellCurrent.Row = _crBounds.BottomRow;
    }
  }
}
