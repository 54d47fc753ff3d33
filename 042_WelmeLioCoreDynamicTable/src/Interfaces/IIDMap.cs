/*
 * Maps column, row and cell IDs to other IDs of the same integer width.
 */
namespace WelmeLio.Core.DynamicTable.Interfaces
{
  internal interface IIDMap
  {
    uint MapColumnID(uint uintColID);
    ulong MapRowID(ulong ulongRowID);
    ulong MapCellID(ulong ulongCellID);
  }
}
