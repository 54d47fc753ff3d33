/*
 * Locates the underlying Table of a report source and writes values into cells of a cell source.
 * The SetValue overloads convert an object to the target column's type, and the SetTextValue
 * overloads parse a string for it. Each skips columns whose ReadOnly is true, treats a null
 * ReadOnly as writable, and stores the unconverted text when conversion fails. The bool result
 * reports a converted write, not whether anything was written.
 */
using System.Collections.Generic;
using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.Extensions
{
    public static class ReportSourceExtensions
    {

        /// <summary>
        /// Follows the Source chain from rsTarget and returns the first element that is a Table,
        /// rsTarget itself included. It returns null when the chain ends at null without one.
        /// </summary>
        public static Table FindTable(this IReportSource rsTarget)
        {
            Table table = null;
            IReportSource rs = rsTarget;
            table = rs as Table;

            while (table == null && rs != null)
            {
                rs = rs.Source;
                table = rs as Table;
            }
            return table;
        }
        
        /// <summary>
        /// Writes objValue into each cell the iterator yields. Returns true if at least one cell
        /// received a converted value, so a true result can still hide cells that got text or were
        /// skipped as read-only.
        /// </summary>
        public static bool SetValue(this ICellSource rsTarget, ICellIterator cellIterator, object objValue )
        {
            bool bSet = false;
            object objDest;

            foreach (Cell iterCell in cellIterator.Cells())
             {
                Column colTarget = rsTarget.Columns[iterCell.Column];
                if (!colTarget.ReadOnly.GetValueOrDefault(false))
                {
                    if (ColumnExtensions.TryConvertType(colTarget, objValue, out objDest))
                    {
                        rsTarget[iterCell.Row, colTarget] = objDest;
                        bSet = true;
                    }
                    else
                    {
                        // A failed conversion still writes, storing the string form of objValue,
                        // but leaves bSet unchanged for this cell.
                        rsTarget[iterCell.Row, colTarget] = objValue.ToString();
                    }
                }
            }
            return bSet;
        }
        public static bool SetValue(this ICellSource rsTarget, int nRow, int nColumn, object objValue)
        {
            bool bSet = false;
            object objDest;
            Column colTarget = rsTarget.Columns[nColumn];
            // A read-only column returns false with no write. The text fallback below also returns
            // false, but it does write.
            if (colTarget.ReadOnly.GetValueOrDefault(false)) { return bSet; }
            if (colTarget.TryConvertType(objValue, out objDest))
            {
                rsTarget[nRow, colTarget] = objDest;
                bSet = true;
            }
            else
            {
                rsTarget[nRow, colTarget] = objValue.ToString();

            }
            return bSet;
        }
        /// <summary>
        /// Same as the index overload, but the caller passes the Column, so no lookup through
        /// Columns is needed.
        /// </summary>
        public static bool SetValue(this ICellSource rsTarget, int nRow, Column colTarget, object objValue)
        {
            bool bSet = false;
            object objDest;
            if (colTarget.ReadOnly.GetValueOrDefault(false)) { return bSet; }

            if (colTarget.TryConvertType(objValue, out objDest))
            {
                rsTarget[nRow, colTarget] = objDest;
                bSet = true;
            }
            else
            {
                rsTarget[nRow, colTarget] = objValue.ToString();

            }
            return bSet;
        }
        public static bool SetValue(this ICellSource rsTarget, Row nRow, Column colTarget, object objValue)
        {
            bool bSet = false;
            object objDest;
            if (colTarget.ReadOnly.GetValueOrDefault(false)) { return bSet; }

            if (colTarget.TryConvertType(objValue, out objDest))
            {
                rsTarget[nRow, colTarget] = objDest;
                bSet = true;
            }
            else
            {
                rsTarget[nRow, colTarget] = objValue.ToString();

            }
            return bSet;
        }

        /// <summary>
        /// Parses strValue with the column's TryParseValue. On success it stores the parsed value
        /// and returns true; otherwise it stores strValue unchanged and returns false. For a
        /// read-only column nothing is stored.
        /// </summary>
        public static bool SetTextValue(this ICellSource rsTarget, int nRow, int nColumn, string strValue)
        {
            bool bSet = false;
            object objDest;
            Column colTarget = rsTarget.Columns[nColumn];
            if (colTarget.ReadOnly.GetValueOrDefault(false)) { return bSet; }
            if (colTarget.TryParseValue(strValue, out objDest))
            {
                rsTarget[nRow, colTarget] = objDest;
                bSet = true;
            }
            else
            {
                rsTarget[nRow, colTarget] = strValue;
            }
            return bSet;
        }

        public static bool SetTextValue(this ICellSource rsTarget, int nRow, Column colTarget, string strValue)
        {
            bool bSet = false;
            object objDest;
            if (colTarget.ReadOnly.GetValueOrDefault(false)) { return bSet; }

            if ( colTarget.TryParseValue(strValue, out objDest))
            {
                rsTarget[nRow, colTarget] = objDest;
                bSet = true;
            }
            else
            {
                rsTarget[nRow, colTarget] = strValue;
            }
            return bSet;
        }
        /// <summary>
        /// Takes the row and column from cellDest and looks the column up in rsTarget.Columns.
        /// </summary>
        public static bool SetTextValue(this ICellSource rsTarget, ICell cellDest, string strValue)
        {
            bool bSet = false;
            object objDest;
            Column colTarget = rsTarget.Columns[cellDest.Column];
            if (colTarget.ReadOnly.GetValueOrDefault(false)) { return bSet; }

            if (colTarget.TryParseValue(strValue, out objDest))
            {
                rsTarget[cellDest.Row, colTarget] = objDest;
                bSet = true;
            }
            else
            {
                rsTarget[cellDest.Row, colTarget] = strValue;
            }
            return bSet;
        }
        /// <summary>
        /// Stores null in the cell without the ReadOnly check the setters make, so it also clears
        /// cells in read-only columns.
        /// </summary>
        public static void DeleteValue(this ICellSource rsTarget, int nRow, Column colTarget)
        {
            rsTarget[nRow, colTarget] = null;
        }

    }
}
