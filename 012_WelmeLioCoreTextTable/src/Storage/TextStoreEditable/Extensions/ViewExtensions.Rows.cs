/*
 * Row-level edits on a View: turning a data row into the column names and back, deleting rows, and
 * inserting copied, blank or random rows. New rows come from Source.CreateRow() and are placed
 * through the view's Rows collection. The two header methods call Columns.BeginEdit before
 * renaming, and EndEdit sits in a finally block so it runs even when a rename throws.
 */
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions
{
    using WelmeLio.Core.TextTable.Storage.Shared.Helper;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

    using System.Linq;

    public static partial class ViewExtensions
    {
        /// <summary>
        /// Renames each column to this row's value after ColumnHelper.CleanName, then removes the
        /// row. With backup set, the replaced names are kept in a new row inserted at index 0, so
        /// they become the first data row. An index outside Source.Rows returns without any change.
        /// </summary>
        public static void MakeRowHeader(this View rsTarget, int intRow, bool backup)
        {
            if (!rsTarget.Source.Rows.IsValidIndex(intRow))
            {
                return;
            }

            Column oColumnCur;
            string strVal;

            var oSchemaTable = rsTarget.Source.Columns;
            Row orgValues = null;
            if (backup)
            {
                orgValues = rsTarget.Source.CreateRow();
            }
            try
            {
                oSchemaTable.BeginEdit();
                for (var intColumnCur = 0; intColumnCur < oSchemaTable.Count; intColumnCur++)
                {
                    oColumnCur = oSchemaTable[intColumnCur];
                    if (orgValues != null)
                    {
                        orgValues[oColumnCur] = oColumnCur.Name;
                    }

                    // Every column first gets a distinct placeholder, e.g. column 3 becomes
                    // _#TMP:0003#_, so that in the second pass no column still holds an old name
                    // that a new name could match.
                    oColumnCur.Name = $"_#TMP:{intColumnCur:0000}#_";
                }

                for (var intColumnCur = 0; intColumnCur < oSchemaTable.Count; intColumnCur++)
                {
                    oColumnCur = oSchemaTable[intColumnCur];
                    strVal = rsTarget.Rows[intRow][oColumnCur];
                    strVal = ColumnHelper.CleanName(strVal, 0);

                    oColumnCur.Name = strVal;
                }
            }
            finally
            {
                oSchemaTable.EndEdit();
            }

            // The promoted row is removed only after EndEdit, once the new names are in place.
            rsTarget.Rows.RemoveAt(intRow);
            if (orgValues != null)
            {
                rsTarget.Rows.Insert(0, orgValues);
            }
        }

        /// <summary>
        /// Reverses MakeRowHeader: the current names go into a new row inserted at index 0, and
        /// each column gets a numbered name padded to two digits, e.g. index 0 becomes Column 01
        /// and index 11 becomes Column 12.
        /// </summary>
        public static void MakeHeaderRow(this View rsTarget)
        {
            Column oColumnCur;
            var row = rsTarget.Source.CreateRow();
            try
            {
                rsTarget.Source.Columns.BeginEdit();
                for (var intColumnCur = 0; intColumnCur < rsTarget.Source.Columns.Count; intColumnCur++)
                {
                    oColumnCur = rsTarget.Source.Columns[intColumnCur];
                    row[oColumnCur] = oColumnCur.Name;
                    oColumnCur.Name = $"Column {intColumnCur + 1:00}";
                }
            }
            finally
            {
                rsTarget.Source.Columns.EndEdit();
            }

            rsTarget.Rows.Insert(0, row);
        }

        /// <summary>
        /// The index is checked against Source.Rows before the row is removed from the view's Rows;
        /// an invalid index changes nothing.
        /// </summary>
        public static void RowDelete(this View rsTarget, int intRow)
        {
            if (!rsTarget.Source.Rows.IsValidIndex(intRow))
            {
                return;
            }

            rsTarget.Rows.RemoveAt(intRow);
        }

        public static void RowsDelete(this View rsTarget, ICellIteratorSource crRange)
        {
            var list = crRange.Rows().ToList();
            rsTarget.Rows.RemoveBlock(list);
        }

        /// <summary>
        /// Only a ViewTable is changed; any other view returns at once.
        /// </summary>
        public static void RowsInsert(this View rsTarget, int intRowOffset, CellBlock dcSource)
        {
            if (!(rsTarget is ViewTable))
            {
                return;
            }

            // The same buffer, sized to dcSource's column count, is passed to GetValues for every
            // row.
            var tmp = new string[dcSource.Columns.Count];
            for (var intRow = 0; intRow < dcSource.Rows.Count; intRow++)
            {
                var srcRow = dcSource.Rows[intRow];
                var destRow = rsTarget.Source.CreateRow();
                destRow.SetValues(srcRow.GetValues(tmp));

                // The post-increment keeps source order: with offset 4, source rows 0, 1 and 2
                // land at 4, 5 and 6.
                rsTarget.Rows.Insert(intRowOffset++, destRow);
            }
        }

        public static void RowsInsertBlank(this View rsTarget, int intCount)
        {
            for (var intIndex = 0; intIndex < intCount; intIndex++)
            {
                var row = rsTarget.Source.CreateRow();
                rsTarget.Rows.Add(row);
            }
        }

        /// <summary>
        /// Every blank row is inserted at the same intPosition, so the result is intCount empty
        /// rows starting there.
        /// </summary>
        public static void RowsInsertBlank(this View rsTarget, int intPosition, int intCount)
        {
            for (var intIndex = 0; intIndex < intCount; intIndex++)
            {
                var row = rsTarget.Source.CreateRow();
                rsTarget.Rows.Insert(intPosition, row);
            }
        }

        /// <summary>
        /// One Random, seeded from the tick count cast to int, supplies Column.RandomValue for
        /// every cell of every new row.
        /// </summary>
        public static void RowsInsertRandom(this View rsTarget, int intCount)
        {
            System.Random oRNG = new System.Random((int)System.DateTime.Now.Ticks);
            for (var intRowCur = 0; intRowCur < intCount; intRowCur++)
            {
                var row = rsTarget.Source.CreateRow();
                rsTarget.Rows.Add(row);
                var intRowNew = rsTarget.Rows.Count - 1;
                for (var intColumn = 0; intColumn < rsTarget.Columns.Count; intColumn++)
                {
                    var column = rsTarget.Columns[intColumn];
                    // Writes into the row that was just appended at the end of the view.
                    rsTarget.SetValue(intRowNew, column, column.RandomValue(oRNG));
                }
            }
        }
    }
}
