/*
 * Flattens a DataRoot tree into the rows of a RecordTable. Each scalar leaf becomes a column named
 * by its path. Each array item takes a block of rows, and a later array in the same collection
 * repeats over every row already produced, giving a cross product. Recursion is cut off once the
 * table holds more than 100 rows.
 */
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using WelmeLio.Core.TextTable.Storage.DataTree;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;
using System;

namespace WelmeLio.Core.TextTable.Helper
{
  public static class DataRootHelper
  {
    public static void ToExpandedTable(this DataRoot sourceRoot, RecordTable destTable)
    {
      destTable.Rows.Clear();
      // Starts with sourceRow -1 so the first rows have no template, at row 0 with blocks of one
      // row.
      ExpandChildren(sourceRoot.Children, destTable, -1, 0, 1);
    }

    private static int ExpandChildren(DataLeafCollection leafCollection, RecordTable destTable, int sourceRow, int destRow, int blockSize)
    {
      // Stops expanding once the table exceeds 100 rows; the returned 0 is used as the current
      // row.
      if (destTable.Rows.Count > 100)
      {
        return 0;
      }

      DataLeaf dataLeaf;
      int currentRow = destRow;
      int i = 0;
      int k = 0;
      for (; i < leafCollection.Count; i++)
      {
        dataLeaf = leafCollection[i];
        if (dataLeaf.IsLeaf())
        {
          WriteLeaf(dataLeaf, destTable, sourceRow, destRow, blockSize);
        }
        else if (dataLeaf.IsBranch())
        {
          currentRow = ExpandChildren(dataLeaf.Children, destTable, sourceRow, destRow, blockSize);
        }
        else if (dataLeaf.IsArray())
        {
          if (k > 0)
          {
            // For the second and later arrays, the block becomes the whole table so far. With
            // array A of 2 items then B of 3 items, B gets blocks of 2 rows at 0-1, 2-3 and 4-5,
            // which makes 6 rows.
            blockSize = destTable.Rows.Count;
          }

          currentRow = ExpandItems(dataLeaf.Items, destTable, destRow, blockSize);
          k++;
        }
      }

      return currentRow;
    }

    private static void WriteLeaf(DataLeaf dataLeaf, RecordTable destTable, int sourceRow, int destRow, int blockSize)
    {
      Tuple<int, int> rowsCount = CheckTableCapacity(destTable, sourceRow, destRow, blockSize);
      // With one-row blocks the written range runs to the last row, so a scalar fills the rows
      // that earlier arrays created below it.
      if (blockSize == 1)
      {
        rowsCount = new Tuple<int, int>(rowsCount.Item1, Math.Max(rowsCount.Item2, destTable.Rows.Count - 1));
      }

      DataColumn column = destTable.Columns.AddIfMissing(dataLeaf.GetPath());

      for (int i = rowsCount.Item1; i <= rowsCount.Item2; i++)
      {
        destTable.Rows[i][column] = dataLeaf.Value;
      }
    }

    private static int ExpandItems(DataLeafArray leafArray, RecordTable destTable, int destRow, int blockSize)
    {
      int i = 0;
      int rowCount = 0;
      for (; i < leafArray.Count; i++)
      {
        DataLeafCollection leafCollection = leafArray[i];

        // Item i starts at destRow + i*blockSize, and the previous block (rowCount - blockSize)
        // serves as its template.
        rowCount = destRow + i * blockSize;

        int currentRow = ExpandChildren(leafCollection, destTable, rowCount - blockSize, rowCount, blockSize);
        // If a nested array moved past the expected row, later items are shifted by the same
        // offset.
        if (currentRow != rowCount)
        {
          destRow += (currentRow - rowCount);
        }
      }

      return rowCount;
    }

    private static Tuple<int, int> CheckTableCapacity(RecordTable stageTable, int sourceRow, int destRow, int blockSize)
    {
      int i, currentRow;
      bool copyTemplate = false;


      destRow = Math.Max(0, destRow);
      blockSize = Math.Max(1, blockSize);

      // Copy last row as template, if there's previous rows
      // and current row isn't already copied
      if (sourceRow >= 0 && sourceRow + blockSize <= destRow)
      {
        copyTemplate = true;
      }

      // Append missing rows
      for (i = 0; i < blockSize; i++)
      {
        currentRow = destRow + i;
        while (currentRow >= stageTable.Rows.Count)
        {
          stageTable.Rows.Add(stageTable.CreateRow());
        }

        if (copyTemplate)
        {
          foreach (DataColumn col in stageTable.Columns)
          {
            // Only null cells are filled, so values already written for the new row are kept.
            stageTable.Rows[currentRow].SetValuesIfNull(col, stageTable.Rows[sourceRow + i][col]);
          }
        }
      }

      // Returns the inclusive first and last row of the block.
      return new Tuple<int, int>(destRow, destRow + blockSize - 1);
    }
  }
}
