/*
 * Carries one cell's text through a preview callback. Code in this assembly creates an instance
 * and fills it with SetState, then passes it to a CellPreviewAdjustmentDelegate. The handler can
 * read the original text, the cell, its column and row, and whether the cell is selected, and it
 * may replace UpdatedText. Every other value is read-only from outside, so it stays as the grid
 * set it.
 */
using System;

using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.DynamicTable.Grid.EditorGrid;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.Grid.CallBacks
{
    public delegate Boolean CellPreviewAdjustmentDelegate(EditorGridView sender, CellPreviewAdjustment cellPreviewAdjustment);

    public class CellPreviewAdjustment
    {
        #region Member varialbles.

        private Cell _cellAdjust;
        private Column _columnAdjust;
        private Row _rowAdjust;
        private String _strTextOriginal = String.Empty;
        private String _strTextUpdated = String.Empty;
        private Boolean _bSelected;

        #endregion Member varialbles.
        #region Constructors.

        /// <summary>
        /// Internal, so only this assembly can create instances, and public code sees them only
        /// after SetState has filled them.
        /// </summary>
        internal CellPreviewAdjustment()
        {
        }

        #endregion Constructors.
        #region Properties.

        public String OriginalText { get { return this._strTextOriginal; } }

        public Boolean Selected { get { return this._bSelected; } }

        public Cell Cell { get { return this._cellAdjust; } }

        public Column ColumnAdjust { get { return this._columnAdjust; } }

        public Row RowAdjust { get { return this._rowAdjust; } }

        public String UpdatedText
        {
            get { return this._strTextUpdated; }
            set { this._strTextUpdated = value; }
        }

        #endregion Properties.
        #region Internal.

        internal void SetState(String strTextOriginal, Cell cellAdjust, Column columnAdjust, Row rowAdjust, Boolean bSelected)
        {
            this._strTextOriginal = strTextOriginal;
            // UpdatedText starts out equal to the original text, so a handler that leaves it alone
            // yields the text unchanged. Comparing the two shows whether the handler changed it.
            this._strTextUpdated = strTextOriginal;
            this._cellAdjust = cellAdjust;
            this._columnAdjust = columnAdjust;
            this._rowAdjust = rowAdjust;
            this._bSelected = bSelected;
        }
        #endregion Internal.
    }
}
