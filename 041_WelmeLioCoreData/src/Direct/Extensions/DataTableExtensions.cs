/*
 * Removes rows that match a predicate, sets a column up as a negative local auto-increment key,
 * and renders a table as tab-separated text under a header line.
 */
using System;
using System.Data;
using System.Text;

namespace WelmeLio.Core.Data.Direct.Extensions
{
    public static class DataTableExtensions
    {
        public static void RemoveDeletedRows(this DataTable dtSource)
        { RemoveRows(dtSource, row => row.RowState == DataRowState.Deleted); }

        public static void RemoveRows(this DataTable dtSource, Predicate<DataRow> predDelete)
        {
            // The index advances only when a row is kept, because RemoveAt shifts the next row
            // into the current slot. With rows A, B, C and only B matching, index 1 removes B and
            // then checks C at index 1.
            for (Int32 intRow = 0; intRow < dtSource.Rows.Count; )
            {
                DataRow drItem = dtSource.Rows[intRow];
                if (predDelete(drItem)) { dtSource.Rows.RemoveAt(intRow); }
                else { intRow++; }
            }
        }

        public static void SetLocalIdentityColumn(this DataTable dtSource, String strName, Boolean bPrimaryKey)
        {
            DataColumn dcItem = dtSource.Columns[strName];

            dcItem.AutoIncrement = true;
            // A seed and step of -1 give new rows the values -1, -2, -3 and so on.
            dcItem.AutoIncrementSeed = -1;
            dcItem.AutoIncrementStep = -1;

            if (bPrimaryKey)
            { dtSource.PrimaryKey = new DataColumn[] { dcItem }; }

        }

        public static String ToStringTabbed(this DataTable dtSource)
        {
            StringBuilder sbOutput = new StringBuilder();
            Int32 intColumn;

            //Headers
            for (intColumn = 0; intColumn < dtSource.Columns.Count; intColumn++)
            {
                if (intColumn > 0) { sbOutput.Append("\t"); }
                sbOutput.Append(dtSource.Columns[intColumn].ColumnName);
            }

            //Rows
            for (Int32 intRow = 0; intRow < dtSource.Rows.Count; intRow++)
            {
                // A CRLF comes before each row, so the output has no trailing line break and an
                // empty table gives only the header line.
                sbOutput.Append("\r\n");
                for (intColumn = 0; intColumn < dtSource.Columns.Count; intColumn++)
                {
                    if (intColumn > 0) { sbOutput.Append("\t"); }
                    sbOutput.Append(dtSource.Rows[intRow][intColumn]);
                }
            }

            return sbOutput.ToString();
        }

    }
}
