/*
 * Holds one cell's text before and after an adjustment, together with the cell, column, row and
 * selection flag it belongs to. SetState fills every field in one call and seeds the updated text
 * with the original, so a consumer that never writes UpdatedText gets the original text back.
 * UpdatedText is the only member writable from outside.
 */
namespace WelmeLio.Core.DynamicTable.GUI.CallBacks
{
    using CellOperation;
    using ReportSource;

    public class CellPreviewAdjustment
    {
        private Cell _cellAdjust;
        private Column _columnAdjust;
        private Row _rowAdjust;
        private bool _bSelected;
        private string _strTextOriginal = string.Empty;
        private string _strTextUpdated = string.Empty;

        internal CellPreviewAdjustment()
        {

        }
        public string OriginalText
        {
            get { return _strTextOriginal; }
        }
        public bool Selected
        {
            get { return _bSelected; }
        }
        public Cell Cell
        {
            get { return _cellAdjust; }
        }
        public Column ColumnAdjust
        {
            get { return _columnAdjust; }
        }
        public Row RowAdjust
        {
            get { return _rowAdjust; }
        }
        public string UpdatedText
        {
            get { return _strTextUpdated; }
            set { _strTextUpdated = value; }
        }
        /// <summary>
        /// Resetting UpdatedText here means that reusing one instance for another cell discards any
        /// edit left over from the previous cell.
        /// </summary>
        internal void SetState(string strTextOriginal, Cell cellAdjust, Column columnAdjust, Row rowAdjust, bool bSelected)
        {
            _strTextOriginal = strTextOriginal;
            _strTextUpdated = strTextOriginal;
            _cellAdjust = cellAdjust;
            _columnAdjust = columnAdjust;
            _rowAdjust = rowAdjust;
            _bSelected = bSelected;
        }
    }
}
