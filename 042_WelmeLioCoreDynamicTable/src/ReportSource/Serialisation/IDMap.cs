/*
 * Translates column, row and cell IDs into fresh IDs, giving each unseen ID the next value from a
 * supplied generator and reusing it when the same ID repeats. A cell ID is split into its column
 * and row parts, each part is mapped, and the parts are joined again, so each cell agrees with its
 * mapped column and row.
 */
using System;

using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.DynamicTable.Interfaces;

namespace WelmeLio.Core.DynamicTable.ReportSource.Serialisation
{
  internal class IDMap : IIDMap
  {
    private readonly Func<uint> _funcNextColumnID;
    private readonly Func<ulong> _funcNextRowID;
    private readonly IDDictionary32<uint> _dictColumnMap = new IDDictionary32<uint>();
    private readonly IDDictionary64<ulong> _dictRowMap = new IDDictionary64<ulong>();

    public IDMap(Func<uint> funcNextColumnId, Func<ulong> funcNextRowId)
    {
      _funcNextColumnID = funcNextColumnId;
      _funcNextRowID = funcNextRowId;
    }

    public uint MapColumnID(uint uintColID)
    {
      uint uintNewColumnID;
      if (!_dictColumnMap.TryGet(uintColID, out uintNewColumnID))
      {
        // The generator runs only for an unseen ID: mapping 7 twice calls it once and returns the
        // same new ID both times.
        uintNewColumnID = _funcNextColumnID();
        _dictColumnMap[uintColID] = uintNewColumnID;
      }
      return uintNewColumnID;
    }

    public ulong MapRowID(ulong ulongRowID)
    {
      ulong ulongNewRowId;
      if (!_dictRowMap.TryGet(ulongRowID, out ulongNewRowId))
      {
        ulongNewRowId = _funcNextRowID();
        _dictRowMap[ulongRowID] = ulongNewRowId;
      }
      return ulongNewRowId;
    }

    public ulong MapCellID(ulong ulongCellID)
    {
      uint uintCellColID;
      ulong ulongCellRowID;
      CellCollection._SplitCellID(ulongCellID, out uintCellColID, out ulongCellRowID);
      return CellCollection._MakeCellID(MapColumnID(uintCellColID), MapRowID(ulongCellRowID));
    }
  }
}
