/*
 * Streams rows from a TextDataReader, rearranging and trimming fields through an index map and
 * yielding only the rows the optional filter accepts.
 */
using WelmeLio.Core.TextTable.TableReader.TabularParser;
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.TextTable.Extensions
{
  public static class TextDataReaderExtensions
  {
    public static IEnumerable<string[]> ReadMappedRows(this TextDataReader dataReader, int[] mappings, Func<string[], bool> filerRow)
    {
      // One array serves the whole loop, so each yielded row is the same instance, overwritten by
      // the next Read; callers must copy any row they keep.
      string[] valuesRet = new string[mappings.Length];
      while (dataReader.Read())
      {
        for (int i = 0; i < mappings.Length; i++)
        {
          int mapIndex = mappings[i];
          // A negative or out-of-range map entry gives null in that slot, e.g. mappings {2, -1}
          // yields [trimmed field 2, null].
          if (mapIndex >= 0 && mapIndex < dataReader.FieldCount)
          {
            valuesRet[i] = dataReader[mapIndex]?.Trim();
          }
          else
          {
            valuesRet[i] = null;
          }
        }

        if (filerRow == null || filerRow(valuesRet))
        {
          yield return valuesRet;
        }
      }
    }
  }
}
