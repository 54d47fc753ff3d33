/*
 * Exposes a sequence of Cell values; IStoreEnumerator extends it with column and row sequences.
 */
using System.Collections;
 using System.Collections.Generic;
using WelmeLio.Core.DynamicTable.CellOperation;

namespace WelmeLio.Core.DynamicTable.Interfaces
{
  public interface ICellEnumerator
  {
    IEnumerable<Cell> Cells();
  }
}
