/*
 * Adds bounds checks, cell-ID lookup and row-read helpers to any ITextStore. Everything here is
 * built on the store's Columns and Rows counts and on its indexers. The checks compare a position
 * against those counts. The reads go through the store's indexers, so a missing cell yields
 * whatever those indexers return.
 */
using System.Collections.Generic;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStore.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStore.Extensions
{
    public static class TextStoreExtensions
    {
        public static bool ContainsColumn(this ITextStore rsSource, int nColumn)
        {
            return nColumn >= 0 && nColumn < rsSource.Columns.Count;
        }

        /// <summary>
        /// Both indices must be non-negative and below their matching count. With 3 rows and 4
        /// columns, (2, 3) is inside and (3, 0) is not.
        /// </summary>
        public static bool ContainsCell(this ITextStore rsSource, int nRow, int nColumn)
        {
            return nColumn >= 0 && nColumn < rsSource.Columns.Count &&
                nRow >= 0 && nRow < rsSource.Rows.Count;
        }

        public static ulong MakeCellReference(this ITextStore rsSource, ICell cell)
        {
            return MakeCellReference(rsSource, cell.Row, cell.Column);
        }

        /// <summary>
        /// Turns the positions into the row's and column's IDs before packing them. The reference
        /// therefore follows those entities, not their current indices. Any out-of-range position
        /// yields 0 instead of throwing.
        /// </summary>
        public static ulong MakeCellReference(this ITextStore rsSource, int nRow, int nColumn)
        {
            if (nRow < 0 || nRow >= rsSource.Rows.Count)
                return 0;

            if (nColumn < 0 || nColumn >= rsSource.Columns.Count)
                return 0;

            return CellCollection._MakeCellID(rsSource.Columns[nColumn].ID, rsSource.Rows[nRow].ID);
        }

        /// <summary>
        /// Fills only as many slots as both the column count and the array length allow. Five
        /// columns into a 3-slot array fill slots 0 to 2. Two columns into it leave slot 2
        /// untouched.
        /// </summary>
        public static void GetRowData(this ITextStore rsTarget, int nRow, string[] aobjDest)
        {
            for (int i = 0; i < rsTarget.Columns.Count && i < aobjDest.Length; i++)
            {
                aobjDest[i] = rsTarget[nRow, i];
            }
        }

        /// <summary>
        /// Keys are column names, so if two columns share a name, only the later column's value is
        /// kept.
        /// </summary>
        public static IDictionary<string, string> GetRowData(this ITextStore rsTarget, int nRow)
        {
            var result = new Dictionary<string, string>();

            for (int i = 0; i < rsTarget.Columns.Count; i++)
            {
                var pColumn = rsTarget.Columns[i];
                result[pColumn.Name] = rsTarget[nRow, i];
            }

            return result;
        }

        public static string GetValue(this ITextStore rsSource, int nRow, int nColumn)
        {
            return rsSource[nRow, nColumn];
        }

        public static string GetValue(this ITextStore rsSource, int nRow, IDataColumn colSource)
        {
            return rsSource[nRow, colSource];
        }

        public static string GetValue(this ITextStore rsSource, Row rowSource, IDataColumn colSource)
        {
            return rsSource[rowSource, colSource];
        }

        public static bool IsValueEmpty(this ITextStore rsSource, int nRow, IDataColumn colSource)
        {
            return string.IsNullOrEmpty(rsSource[nRow, colSource]);
        }
    }
}
