/*
 * Moves RecordTable data to and from the text reader and writer, and compares two tables by value.
 * FromReader builds the columns from the reader's headers and then adds one row per record.
 * ToWriter drives the writer through a fixed sequence: open, columns, rows, close.
 */
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;
using WelmeLio.Core.TextTable.TableReader.TabularParser;
using WelmeLio.Core.TextTable.TabularFormat;

namespace WelmeLio.Core.TextTable.Implementation.TableRecord.Extensions
{
    public static class RecordTableExtensions
    {
        #region Methods (5)

        /// <summary>
        /// Columns are added in header order, by name only, before any record is read.
        /// </summary>
        public static RecordTable FromReader(this TextDataReader dataReader)
        {
            RecordTable rtTable = new RecordTable();

            for (int iCol = 0; iCol < dataReader.Headers.Count; iCol++)
            {
                rtTable.Columns.Add(dataReader.Headers[iCol].Name);
            }

            while (dataReader.Read())
            {
                RecordRow rrRecord = rtTable.CreateRow();

                // The row is added to the table before its values are set, so SetValues runs on a
                // row the table already holds.
                rtTable.Rows.Add(rrRecord);

                rrRecord.SetValues(dataReader.GetValues());
            }

            return rtTable;
        }

        /// <summary>
        /// The writer sees this call order: OutputOpen, ColumnsOpen, one ColumnOutput per column,
        /// ColumnsClose, then for each row RowOpen, one CellOutput per column and RowClose, and
        /// finally OutputClose. A table with no rows still gets the open, header and close calls.
        /// </summary>
        public static void ToWriter(this RecordTable recordTable, TextDataWriter dataWriter)
        {
            dataWriter.OutputOpen();

            dataWriter.ColumnsOpen();

            for (int iCol = 0; iCol < recordTable.Columns.Count; iCol++)
            {
                dataWriter.ColumnOutput(iCol, recordTable.Columns[iCol].Name);
            }

            dataWriter.ColumnsClose();

            for (int iRow = 0; iRow < recordTable.Rows.Count; iRow++)
            {
                dataWriter.RowOpen(iRow);

                for (int iCol = 0; iCol < recordTable.Columns.Count; iCol++)
                {
                    // The cell is read through the row indexer using the column object, not its
                    // index.
                    dataWriter.CellOutput(iRow, iCol, recordTable.Rows[iRow][recordTable.Columns[iCol]]);
                }

                dataWriter.RowClose(iRow);
            }
            dataWriter.OutputClose();
        }

        /// <summary>
        /// Two null tables are equal, and one null table is not equal to anything. Otherwise the
        /// column and row counts must match, and cells are compared position by position with
        /// object.Equals. Column names are not compared, so two 2x3 tables holding the same values
        /// under different headers are equal.
        /// </summary>
        public static bool AreEqual(this RecordTable tableLeft, RecordTable tableRight)
        {
            if (tableLeft == null && tableRight == null)
            {
                return true;
            }

            if ((tableLeft == null) || (tableRight == null))
            {
                return false;
            }

            if (tableLeft.Columns.Count != tableRight.Columns.Count || tableLeft.Rows.Count != tableRight.Rows.Count)
            {
                return false;
            }

            for (int iRow = 0; iRow < tableLeft.Rows.Count; iRow++)
            {
                for (int iCol = 0; iCol < tableLeft.Columns.Count; iCol++)
                {
                    object oLeft = tableLeft.Rows[iRow][tableLeft.Columns[iCol]];
                    object oRight = tableRight.Rows[iRow][tableRight.Columns[iCol]];

                    if (!object.Equals(oLeft, oRight))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        #endregion Methods
    }
}
