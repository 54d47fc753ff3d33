/*
 * Stores a table's cell text in one dictionary keyed by a 64-bit cell ID, which
 * CellHelper.MakeCellID builds from a column's 32-bit ID and a row's 64-bit ID, so only cells
 * holding text take up entries. Every add, set and remove path funnels into _Add, _AddIfNull or
 * _Remove, which rebuild that key, and a null value means an absent cell and removes the entry.
 * The collection can be copied, merged with MoveFrom, or saved and reloaded through a
 * BinaryWriter/BinaryReader pair whose field order must match.
 */
using System;
using System.Collections.Generic;
using System.IO;

using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Helper;
using WelmeLio.Core.TextTable.Storage.TextStore.Interface.Internal;

namespace WelmeLio.Core.TextTable.Storage.TextStore.Storage
  {
  internal class TextCellCollection<TColumn, TRow> : ITextCellCollection
  where TColumn : IIdenifiable<UInt32>
  where TRow : IIdenifiable<UInt64>
    {
    internal TextCellCollection()
      {
      }

    /// <summary>
    /// Copies each source entry into this instance's own dictionary, so later adds or removes on
    /// either collection leave the other unchanged.
    /// </summary>
    internal TextCellCollection(TextCellCollection<TColumn, TRow> ccCopy)
      {
      foreach(var kvpCell in ccCopy._dictCells)
        _dictCells.Set(kvpCell.Key, kvpCell.Value);
      }

    #region Binary Save
    /// <summary>
    /// Reads the layout WriteBinary produces: an Int32 count, then that many pairs of UInt64 cell
    /// ID and length-prefixed string. A count of zero or less reads no pairs.
    /// </summary>
    public TextCellCollection(BinaryReader binaryReader)
      {
      for(Int32 nCount = binaryReader.ReadInt32(); nCount > 0; nCount--)
        {
        UInt64 nCellID = binaryReader.ReadUInt64();
        String strValue = binaryReader.ReadString();

        _dictCells.Set(nCellID, strValue);
        }
      }

    /// <summary>
    /// The count goes first so the reading constructor knows how many ID/string pairs follow; the
    /// write order here and the read order there must stay in step.
    /// </summary>
    public void WriteBinary(BinaryWriter binaryWriter)
      {
      binaryWriter.Write(_dictCells.Count);
      foreach(var kvpCell in _dictCells)
        {
        binaryWriter.Write(kvpCell.Key);
        binaryWriter.Write(kvpCell.Value);
        }
      }
    #endregion Binary Save

    #region Public Interface
    public int Count
      {
      get { return _dictCells.Count; }
      }

    public String this[TColumn column, TRow row]
      {
      get
        {
        var nCellID = CellHelper.MakeCellID(column.ID, row.ID);
        return _dictCells.Get(nCellID);
        }
      // Setting null through either indexer removes the cell instead of storing null, because both
      // setters go through _Add.
      internal set
        {
        _Add(column.ID, row.ID, value);
        }
      }

    /// <summary>
    /// Through the interface the setter is public, while the typed indexer above can only be set
    /// from inside the assembly.
    /// </summary>
    String ITextCellCollection.this[IColumnEx column, ITextRow row]
      {
      get
        {
        var nCellID = CellHelper.MakeCellID(column.ID, row.ID);

        return _dictCells.Get(nCellID);
        }
      set
        {
        _Add(column.ID, row.ID, value);
        }
      }

    public void Add(TColumn column, TRow row, String objValue)
      {
      _Add(column.ID, row.ID, objValue);
      }

    public Boolean AddIfNull(TColumn column, TRow row, String objValue)
      {
      return _AddIfNull(column.ID, row.ID, objValue);
      }

    public Boolean AddIfNull(IColumnEx column, ITextRow dataRow, String objValue)
      {
      return _AddIfNull(column.ID, dataRow.ID, objValue);
      }

    public void Remove(TColumn column, TRow row)
      {
      _Remove(column.ID, row.ID);
      }

    public void Remove(IEnumerable<TColumn> columns, TRow row)
      {
      foreach(var clmnCurrent in columns)
        _Remove(clmnCurrent.ID, row.ID);
      }

    void ITextCellCollection.Remove(IEnumerable<IColumnEx> columns, ITextRow row)
      {
      foreach(var clmnCurrent in columns)
        _Remove(clmnCurrent.ID, row.ID);
      }

    public void Remove(TColumn column, IEnumerable<TRow> rows)
      {
      foreach(var rwCurrent in rows)
        _Remove(column.ID, rwCurrent.ID);
      }

    void ITextCellCollection.Remove(IColumnEx column, IEnumerable<ITextRow> rows)
      {
      foreach(var rwCurrent in rows)
        _Remove(column.ID, rwCurrent.ID);
      }

    public void Clear()
      {
      _dictCells.Clear();
      }

    /// <summary>
    /// A null source value is skipped, so the matching destination cell keeps what it already held
    /// rather than being cleared.
    /// </summary>
    public void DuplicateRow(IEnumerable<TColumn> columns, TRow rowSource, TRow rowDest)
      {
      foreach(var columnCurrent in columns)
        {
        var strValue = this[columnCurrent, rowSource];

        if(strValue != null)
          {
          _Add(columnCurrent.ID, rowDest.ID, strValue);
          }
        }
      }

    /// <summary>
    /// The values come from the source row object's own indexer rather than from this collection.
    /// </summary>
    public void DuplicateRow(IEnumerable<IDataColumn> columns, ITextRow rowSource, TRow rowDest)
      {
      foreach(var columnCurrent in columns)
        {
        var strValue = rowSource[columnCurrent];

        if(strValue != null)
          {
          _Add(columnCurrent.ID, rowDest.ID, strValue);
          }
        }
      }

    /// <summary>
    /// When this collection is empty it takes over the source's dictionary and gives the source a
    /// new one, which avoids copying; otherwise each source entry is written in with Set and the
    /// source is cleared. Either way the source ends up empty.
    /// </summary>
    public void MoveFrom(TextCellCollection<TColumn, TRow> ccSource)
      {
      if(_dictCells.Count == 0)
        {
        _dictCells = ccSource._dictCells;
        ccSource._dictCells = new IDDictionary64<String>();
        }
      else
        {
        foreach(var kvpCell in ccSource._dictCells)
          _dictCells.Set(kvpCell.Key, kvpCell.Value);
        ccSource._dictCells.Clear();
        }
      }
    #endregion Public Interface

    #region --Private Members--
    /// <summary>
    /// Example: _Add(3, 7, "x") stores "x" under the ID for column 3, row 7; a following _Add(3, 7,
    /// null) deletes that entry, so a stored null never appears as a present value.
    /// </summary>
    private void _Add(UInt32 columnID, UInt64 rowID, String objValue)
      {
      UInt64 nCellID = CellHelper.MakeCellID(columnID, rowID);

      if(objValue != null)
        {
        _dictCells[nCellID] = objValue;
        }
      else
        {
        _dictCells.Remove(nCellID);
        }
      }

    /// <summary>
    /// Fills a cell only when it is missing or holds null. With "a" stored, passing "b" returns
    /// false and keeps "a"; on an empty cell "b" is stored and true returned. A null value removes
    /// the cell and returns true whatever was stored.
    /// </summary>
    private Boolean _AddIfNull(UInt32 columnID, UInt64 rowID, String objValue)
      {
      UInt64 nCellID = CellHelper.MakeCellID(columnID, rowID);

      if(objValue != null)
        {
        if(_dictCells.TryGet(nCellID, out var strValue) && strValue != null)
          return false;

        _dictCells[nCellID] = objValue;
        }
      else
        {
        _dictCells.Remove(nCellID);
        }

      return true;
      }

    private void _Remove(UInt32 columnID, UInt64 rowID)
      {
      UInt64 nCellID = CellHelper.MakeCellID(columnID, rowID);

      _dictCells.Remove(nCellID);
      }

    /// <summary>
    /// MoveFrom swaps this reference between instances, so the field is reassigned after
    /// construction.
    /// </summary>
    private IDDictionary64<String> _dictCells = new IDDictionary64<String>();
    #endregion --Private Members--
    }
  }
