/*
 * Checks that an index lies between zero and the row count minus one.
 */
using System;
using System.Linq;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions
{
  public static class RowCollectionExtensions
  {
    public static bool IsIndexInRange(this IRowCollection rowCollection, int intIndex)
    {
      return (intIndex >= 0 && intIndex < rowCollection.Count);
    }
  }
}
