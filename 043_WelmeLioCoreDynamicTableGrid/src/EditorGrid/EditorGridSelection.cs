/*
 * Describes the grid's current selection as a cached rectangle of cell indices plus shape flags,
 * derived from the owner's CurrentCell and TrailingCell. Refresh only marks the cache stale, and
 * the next query runs _CheckRefresh, which rebuilds the bounds, the cell count and the shape and
 * then has the owner trim its stored positions. The query, enumeration and iterator methods read
 * that cached rectangle against the owner's data source to list columns, rows and cells, copy
 * cells into a CellBlock or build a filtered view. The owner must call Refresh whenever the
 * current or trailing cell changes, or queries keep reporting the earlier selection.
 */
#region

using System.Collections.Generic;
using WelmeLio.Core.DynamicTable.CellOperation;
using static WelmeLio.Core.DynamicTable.CellOperation.CellBlock;
using WelmeLio.Core.DynamicTable.Grid.Interfaces;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.ReportSource.Views;

#endregion

namespace WelmeLio.Core.DynamicTable.Grid.EditorGrid {
    public class EditorGridSelection : ICellSelection {
        private readonly EditorGridView _dgvSource;
        /// <summary>
        /// Combines a size flag (Single or Block, from the cell count) with All, Rows or Columns,
        /// taken from the kind of the current cell.
        /// </summary>
        private CellBlock.Shape _cbsBlockShape;
        private CellRect _crBounds;
        private int _intCellCount;
        /// <summary>
        /// Starts true so the first query computes the selection.
        /// </summary>
        private bool _bRefresh = true;

        internal EditorGridSelection(EditorGridView dgvSource) { _dgvSource = dgvSource; }

        public IReportSource DataSource => _dgvSource.DataSource;

        public int CellCount {
            get {
                _CheckRefresh();
                return _intCellCount;
            }
        }

        public CellRect Bounds {
            get {
                _CheckRefresh();
                return _crBounds;
            }
        }

        public CellBlock.Shape Shape {
            get {
                _CheckRefresh();
                return _cbsBlockShape;
            }
        }

        public CellBlock.Shape BlockShape {
            get {
                _CheckRefresh();

                // Masks off All, Rows and Columns, leaving only the size flags.
                return _cbsBlockShape & (CellBlock.Shape.Single | CellBlock.Shape.Block);
            }
        }

        public bool IsSingle() {
            _CheckRefresh();
            return (_cbsBlockShape & CellBlock.Shape.Single)
              > 0;
        }

        public bool IsBlock() {
            _CheckRefresh();
            return (_cbsBlockShape & CellBlock.Shape.Block)
              > 0;
        }

        public bool IsAll() {
            _CheckRefresh();
            return (_cbsBlockShape & CellBlock.Shape.All)
              > 0;
        }

        public bool IsRows() {
            _CheckRefresh();

            return (_cbsBlockShape & CellBlock.Shape.Rows)
              > 0;
        }

        /// <summary>
        /// True only for a multi-cell block spanning every column. For example, one cell in a
        /// one-column table is Single, not Block, so this gives false.
        /// </summary>
        public bool IsCellRows() { return IsBlock() && _crBounds.LeftColumn == 0 && _crBounds.RightColumn == _dgvSource.DataSource.Columns.Count - 1; }

        public bool IsColumns() {
            _CheckRefresh();

            return (_cbsBlockShape & CellBlock.Shape.Columns)
              > 0;
        }

        /// <summary>
        /// The column counterpart: a multi-cell block covering every row.
        /// </summary>
        public bool IsCellColumns() { return IsBlock() && _crBounds.TopRow == 0 && _crBounds.BottomRow == _dgvSource.DataSource.Rows.Count - 1; }

        public bool IsEmpty() {
            _CheckRefresh();
            return _cbsBlockShape == CellBlock.Shape.None;
        }

        public bool IsReadOnly() {
            _CheckRefresh();

            // An empty selection is not read-only. Otherwise the selection is read-only only when
            // every column in range has ReadOnly true; a null ReadOnly counts as writable.
            if(_cbsBlockShape != CellBlock.Shape.None) {
                IReportSource rsSource = _dgvSource.DataSource;
                for(int intColumn = _crBounds.LeftColumn; intColumn <= _crBounds.RightColumn; ++intColumn)
                    if(!rsSource.Columns[intColumn].ReadOnly.GetValueOrDefault()) {return false;}

                return true;
            }

            return false;
        }

        public bool ContainsRow(int intRow) {
            _CheckRefresh();
            return intRow >= _crBounds.TopRow && intRow <= _crBounds.BottomRow;
        }

        public bool ContainsColumn(int intColumn) {
            _CheckRefresh();
            return intColumn >= _crBounds.LeftColumn && intColumn <= _crBounds.RightColumn;
        }

        /// <summary>
        /// As an iterator, this body runs on first enumeration, so the refresh and the data source
        /// read happen then and not at the call. Plain cell blocks yield nothing here; CellColumns
        /// covers them.
        /// </summary>
        public IEnumerable<Column> Columns() {
            IReportSource rsSource = _dgvSource.DataSource;
            _CheckRefresh();
            if(_dgvSource.CurrentCell.IsFullColumn || _dgvSource.CurrentCell.IsAll) {
                for(int intIndex = _crBounds.LeftColumn; intIndex <= _crBounds.RightColumn; ++intIndex) {
                    yield return rsSource.Columns[intIndex];
                }
            }
        }

        public IEnumerable<Column> CellColumns() {
            IReportSource rsSource = _dgvSource.DataSource;
            _CheckRefresh();
            if(_cbsBlockShape != CellBlock.Shape.None) {
                for(int intIndex = _crBounds.LeftColumn; intIndex <= _crBounds.RightColumn; ++intIndex) {
                    yield return rsSource.Columns[intIndex];
                }
            }
        }

        /// <summary>
        /// Yields rows only for full-row or whole-table selections, as Columns does for columns.
        /// </summary>
        public IEnumerable<Row> Rows() {
            IReportSource rsSource = _dgvSource.DataSource;
            _CheckRefresh();
            if(_dgvSource.CurrentCell.IsFullRow || _dgvSource.CurrentCell.IsAll) {
                for(int intIndex = _crBounds.TopRow; intIndex <= _crBounds.BottomRow; ++intIndex) {
                    yield return rsSource.Rows[intIndex];
                }
            }
        }

        /// <summary>
        /// Yields rows for any non-empty selection, including plain cell blocks.
        /// </summary>
        public IEnumerable<Row> CellRows() {
            IReportSource rsSource = _dgvSource.DataSource;
            _CheckRefresh();
            if(_cbsBlockShape != CellBlock.Shape.None) {
                for(int intIndex = _crBounds.TopRow; intIndex <= _crBounds.BottomRow; ++intIndex) {
                    yield return rsSource.Rows[intIndex];
                }
            }
        }

        public IEnumerable<Cell> Cells() {
            _CheckRefresh();

            if(_cbsBlockShape != CellBlock.Shape.None) {
                // Row-major order: rows 2..3 and columns 1..2 yield (2,1), (2,2), (3,1), (3,2).
                for(Cell cellRet = new Cell {Row = _crBounds.TopRow};
                    cellRet.Row <= _crBounds.BottomRow;
                    ++cellRet.Row) {
                    for(cellRet.Column = _crBounds.LeftColumn; cellRet.Column <= _crBounds.RightColumn;
                        ++cellRet.Column) {
                        yield return cellRet;
                    }
                }
            }
        }

        public void Capture(CellBlock cbTarget) {
            IReportSource rsSource = _dgvSource.DataSource;
            // EndLoad sits in finally so the block is closed even if enumeration or AddCell
            // throws.
            try {
                cbTarget.BeginLoad();
                foreach(Cell cd in Cells()) {cbTarget.AddCell(rsSource, cd.Row, cd.Column);}
            }
            finally {cbTarget.EndLoad();}
        }

        public IReportSource CreateSelectionView() {
            ViewSelection vsRet = null;

            // Returns null without a data source. The view takes the selected rows and keeps every
            // column, but hides those outside the selection.
            if(_dgvSource.DataSource != null) {
                List<Column> lstColumns = new List<Column>(CellColumns());
                vsRet = new ViewSelection(_dgvSource.DataSource, CellRows());
                foreach(ColumnView cvCur in vsRet.ViewColumns) {cvCur.Visible = lstColumns.Contains(cvCur.Column);}
            }

            return vsRet;
        }

        public ICellIterator CreateIterator() {
            _CheckRefresh();
            // Uses the refreshed bounds; the overload below skips the refresh and takes the
            // caller's rectangle as given.
            return new CellIterator(_dgvSource.DataSource, _crBounds);
        }

        public ICellIterator CreateIterator(CellRect cellRect) {
            return new CellIterator(_dgvSource.DataSource, cellRect);
        }

        /// <summary>
        /// Only marks the cache stale, so it is cheap to call on every cursor change.
        /// </summary>
        internal void Refresh() { _bRefresh = true; }

        private void _CheckRefresh() {
            if(_bRefresh) {
                _bRefresh = false;
                _cbsBlockShape = CellBlock.Shape.None;

                // An empty current cell leaves the shape None, the bounds empty and the count
                // zero.
                if(_dgvSource.CurrentCell.IsEmpty) {
                    _crBounds = CellRect.Empty;
                    _intCellCount = 0;
                } else {
                    int intTopRow = 0;
                    int intBottomRow = 0;
                    int intLeftColumn = 0;
                    int intRightColumn = 0;

                    IReportSource rsSource = _dgvSource.DataSource;

                    // Starts from the whole table. Rows narrow only for full-row or cell
                    // selections, and columns only for full-column or cell selections. For
                    // example, a full-row selection from row 5 back to row 2 gives rows 2..5
                    // across all columns.
                    intTopRow = 0;
                    intBottomRow = rsSource.Rows.Count - 1;
                    intLeftColumn = 0;
                    intRightColumn = rsSource.Columns.Count - 1;

                    if(_dgvSource.CurrentCell.IsFullRow || _dgvSource.CurrentCell.IsCell) {
                        // Min and Max let the selection be extended in either direction from the
                        // current cell.
                        intTopRow = System.Math.Min(_dgvSource.CurrentCell.Row, _dgvSource.TrailingCell.Row);
                        intBottomRow = System.Math.Max(_dgvSource.CurrentCell.Row, _dgvSource.TrailingCell.Row);
                    }

                    if(_dgvSource.CurrentCell.IsFullColumn || _dgvSource.CurrentCell.IsCell) {
                        intLeftColumn = System.Math.Min(_dgvSource.CurrentCell.Column, _dgvSource.TrailingCell.Column);
                        intRightColumn = System.Math.Max(_dgvSource.CurrentCell.Column, _dgvSource.TrailingCell.Column);
                    }

                    _crBounds = new CellRect(intTopRow, intBottomRow, intLeftColumn, intRightColumn);
                    // The count is taken after this clipping, so it matches the clipped rectangle.
                    _crBounds = _crBounds.ClipTo(rsSource);

                    // All also sets Rows and Columns, so IsRows and IsColumns report true for a
                    // whole-table selection.
                    if(_dgvSource.CurrentCell.IsAll)
                        _cbsBlockShape |= CellBlock.Shape.All | CellBlock.Shape.Rows | CellBlock.Shape.Columns;

                    if(_dgvSource.CurrentCell.IsFullRow) {_cbsBlockShape |= CellBlock.Shape.Rows;}

                    if(_dgvSource.CurrentCell.IsFullColumn) {_cbsBlockShape |= CellBlock.Shape.Columns;}

                    _intCellCount = _crBounds.Size;

                    // If clipping leaves zero cells, neither Single nor Block is set. IsEmpty can
                    // then be false while CellCount is 0.
                    if(_intCellCount > 0) {
                        if(_intCellCount == 1) {_cbsBlockShape |= CellBlock.Shape.Single;} else {
                            _cbsBlockShape |= CellBlock.Shape.Block;
                        }
                    }
                }

                // Runs on every rebuild, including the empty case.
                _dgvSource._TrimStoredPositions();
            }
        }
    }
}
