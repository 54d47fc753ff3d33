using System;
using System.Collections.Generic;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;

namespace DataCompare.Engine.Document.Compare.Extensions
{
    public static class CompareExtensions
    {
        /// <summary>
        /// A column with a partner on the other side.
        /// </summary>
        public static bool IsMapped(this ColumnCompare columnCompare)
        {
            return columnCompare != null && columnCompare.ColumnMappedID != uint.MaxValue;
        }

        /// <summary>
        /// A line with a row on both sides.
        /// </summary>
        public static bool IsMapped(this RowCompare rowCompare)
        {
            return rowCompare != null && rowCompare.RowLeftID != ulong.MaxValue && rowCompare.RowRightID != ulong.MaxValue;
        }

        /// <summary>
        /// Pairs each column of the given side that passes the filter with its partner column of
        /// the other side.
        /// </summary>
        public static (Column target, Column source)[] CompileColumnMap(this DocumentCompare documentCompare, bool left,
            Func<ColumnCompare, bool> filter)
        {
            return documentCompare.CompileColumnMap(left, 0, documentCompare.ResolveColumns(left).Count - 1, filter);
        }

        /// <summary>
        /// As above, for the columns from columnLeft to columnRight of the side.
        /// </summary>
        public static (Column target, Column source)[] CompileColumnMap(this DocumentCompare documentCompare, bool left,
            int columnLeft, int columnRight, Func<ColumnCompare, bool> filter)
        {
            ColumnCompareCollection columns = documentCompare.ResolveColumns(left);
            var viewTarget = documentCompare.ResolveView(left);
            var viewSource = documentCompare.ResolveView(!left);
            var result = new List<(Column target, Column source)>();

            for (int index = Math.Max(columnLeft, 0); index <= columnRight && index < columns.Count; index++)
            {
                ColumnCompare columnCompare = columns[index];
                if (!filter(columnCompare) || !columnCompare.IsMapped())
                    continue;

                Column target = viewTarget.Columns.FindID(columnCompare.ColumnViewID);
                Column source = viewSource.Columns.FindID(columnCompare.ColumnMappedID);
                if (target != null && source != null)
                    result.Add((target, source));
            }

            return result.ToArray();
        }
    }
}
