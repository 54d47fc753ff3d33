using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataCompare.Engine.Document.Compare
{
    /// <summary>
    /// The result of comparing two views: the columns of each side with their partners, and the
    /// lines pairing a left row with a right row. Values are read from the views, so edits to the
    /// views show at once.
    /// </summary>
    public class DocumentCompare
    {
        private readonly StringComparer _comparer;
        private readonly View _viewLeft;
        private readonly View _viewRight;
        private readonly ColumnCompareCollection _columnsLeft;
        private readonly ColumnCompareCollection _columnsRight;
        private readonly RowCompareCollection _rowsCompare = new RowCompareCollection();

        public DocumentCompare(StringComparer comparer,
            View viewLeft, IEnumerable<ColumnCompare> columnsLeft,
            View viewRight, IEnumerable<ColumnCompare> columnsRight)
        {
            _comparer = comparer;
            _viewLeft = viewLeft;
            _viewRight = viewRight;
            _columnsLeft = new ColumnCompareCollection(columnsLeft);
            _columnsRight = new ColumnCompareCollection(columnsRight);
        }

        public StringComparer Comparer => _comparer;

        public View ViewLeft => _viewLeft;

        public View ViewRight => _viewRight;

        public ColumnCompareCollection ColumnsLeft => _columnsLeft;

        public ColumnCompareCollection ColumnsRight => _columnsRight;

        public RowCompareCollection RowsCompare => _rowsCompare;

        /// <summary>
        /// True when the rows were matched on key columns.
        /// </summary>
        public bool HasKey => _columnsLeft.Any(column => column.IsKey);

        public void LoadRows(IEnumerable<RowCompare> rows)
        {
            foreach (RowCompare rowCompare in rows)
            {
                _rowsCompare.Add(rowCompare);
            }
        }

        public View ResolveView(bool left) => left ? _viewLeft : _viewRight;

        public ColumnCompareCollection ResolveColumns(bool left) => left ? _columnsLeft : _columnsRight;

        public ColumnCompare ResolveColumn(bool left, int index) => ResolveColumns(left)[index];

        /// <summary>
        /// The view columns of one side in comparison order; null where a column is gone.
        /// </summary>
        public Column[] LookupColumns(bool left)
        {
            View view = ResolveView(left);
            return ResolveColumns(left).Select(column => view.Columns.FindID(column.ColumnViewID)).ToArray();
        }

        public RowCompare GetRow(int index) => _rowsCompare[index];

        /// <summary>
        /// The row of one side on the line; null when that side has none.
        /// </summary>
        public Row LookupRow(bool left, RowCompare rowCompare)
        {
            if (rowCompare == null)
                return null;

            ulong rowID = rowCompare.ResolveID(left);
            if (rowID == ulong.MaxValue)
                return null;

            return ResolveView(left).Rows.FindID(rowID);
        }

        public string GetValue(bool left, RowCompare rowCompare, uint columnID)
        {
            Row row = LookupRow(left, rowCompare);
            Column column = ResolveView(left).Columns.FindID(columnID);
            if (row == null || column == null)
                return null;

            return row[column];
        }

        /// <summary>
        /// The value of the side's own column on the line.
        /// </summary>
        public string GetValueView(bool left, RowCompare rowCompare, ColumnCompare columnCompare)
        {
            return GetValue(left, rowCompare, columnCompare.ColumnViewID);
        }

        /// <summary>
        /// The value of the partner column, read from the given side.
        /// </summary>
        public string GetValueMapped(bool left, RowCompare rowCompare, ColumnCompare columnCompare)
        {
            if (columnCompare.ColumnMappedID == uint.MaxValue)
                return null;

            return GetValue(left, rowCompare, columnCompare.ColumnMappedID);
        }

        /// <summary>
        /// Adds a new row to the given side where the line has a row on the other side only; true
        /// when a row was added.
        /// </summary>
        public bool EnsureRow(bool left, int index, out RowCompare rowCompare)
        {
            rowCompare = _rowsCompare.IsIndexInRange(index) ? _rowsCompare[index] : null;
            if (rowCompare == null)
                return false;

            if (rowCompare.ResolveID(left) != ulong.MaxValue || rowCompare.ResolveID(!left) == ulong.MaxValue)
                return false;

            // The new row goes after the row of the nearest earlier line on that side, so the side
            // keeps the comparison order.
            View view = ResolveView(left);
            int position = 0;
            for (int previous = index - 1; previous >= 0; previous--)
            {
                Row rowBefore = LookupRow(left, _rowsCompare[previous]);
                if (rowBefore != null)
                {
                    position = view.Rows.IndexOf(rowBefore) + 1;
                    break;
                }
            }

            Row row = view.Rows.InsertNew(position);
            if (left)
                rowCompare.RowLeftID = row.ID;
            else
                rowCompare.RowRightID = row.ID;

            return true;
        }

        /// <summary>
        /// Deletes the rows of the line from both sides and removes the line.
        /// </summary>
        public bool DeleteRow(int index)
        {
            if (!_rowsCompare.IsIndexInRange(index))
                return false;

            RowCompare rowCompare = _rowsCompare[index];
            Row rowLeft = LookupRow(true, rowCompare);
            Row rowRight = LookupRow(false, rowCompare);

            if (rowLeft != null)
                _viewLeft.Rows.Remove(rowLeft);
            if (rowRight != null)
                _viewRight.Rows.Remove(rowRight);

            _rowsCompare.RemoveAt(index);
            return true;
        }
    }
}
