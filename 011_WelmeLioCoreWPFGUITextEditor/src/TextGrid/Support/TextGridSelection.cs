/*
 * Tracks the grid's current selection as a set of shape flags, a bounding cell rectangle and a
 * cell count cached from that rectangle. UpdateSelection builds all three from a leading and a
 * trailing cell, and SetSelection copies them from a CellSelection. CheckSelection clips the
 * rectangle again to given column and row counts and refreshes the Single and Block flags. The
 * query methods test the All and empty flags first, so those cases never touch the rectangle;
 * several queries also read the table size from the grid control's model.
 */
using System;
using System.Linq;
using ICell = WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces.ICell;
using ICellSelection = WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces.ICellSelection;
using CellBlockShape = WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation.CellBlock.Shape;
using CellRect = WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation.CellRect;
using CellIterator = WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation.CellIterator;
using CellSelection = WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation.CellSelection;
using Cell = WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation.Cell;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support
{
    public class TextGridSelection : ICellSelection
    {
        readonly TextGridControl _gridControl;
        CellBlockShape _cbsShape;
        CellRect _crBounds;
        int _intCellCount;

        internal TextGridSelection(TextGridControl gridControl)
        {
            _gridControl = gridControl;
        }

        public int CellCount => _intCellCount;

        public CellRect Bounds => _crBounds;

        public CellBlockShape Shape => _cbsShape;

        /// <summary>
        /// Keeps only the Single and Block bits, dropping All, Rows and Columns.
        /// </summary>
        public CellBlockShape BlockShape
            => _cbsShape & (CellBlockShape.Single | CellBlockShape.Block);

        public bool IsSingle() => _cbsShape.IsSingle();

        public bool IsBlock() => _cbsShape.IsBlock();

        public bool IsAll() => _cbsShape.IsAll();

        public bool IsRows() => _cbsShape.IsRows();

        /// <summary>
        /// True for a block that spans every column: with 5 columns, LeftColumn is 0 and
        /// RightColumn is 4.
        /// </summary>
        public bool IsCellRows() =>
             IsBlock() && _crBounds.LeftColumn == 0 && _crBounds.RightColumn == _gridControl.Model.ColumnCount - 1;

        public bool IsColumns()=> _cbsShape.IsColumns();

        public bool IsCellColumns() =>
             IsBlock() && _crBounds.TopRow == 0 && _crBounds.BottomRow == _gridControl.Model.RowCount - 1;


        public bool IsEmpty() => _cbsShape.IsEmpty();

        /// <summary>
        /// Only a column selection or All contains a column; a cell block that covers the column
        /// gives false.
        /// </summary>
        public bool ContainsColumn(int intColumn)
        {
            if (IsAll())
                return true;
            else if (IsEmpty())
                return false;
            else
                return IsColumns() && _crBounds.ContainsColumn(intColumn);
        }

        public bool ContainsRow(int intRow)
        {
            if (IsAll())
                return true;
            else if (IsEmpty())
                return false;
            else
                return IsRows() && _crBounds.ContainsRow(intRow);
        }

        /// <summary>
        /// A header cell is tested by its column or row alone when the selection has the matching
        /// shape; any other cell is checked against the rectangle.
        /// </summary>
        public bool ContainsCell(ICell cell)
        {
            if (IsAll())
                return true;
            else if (IsEmpty())
                return false;
            else if (cell.IsColumnHead && IsColumns())
                return _crBounds.ContainsColumn(cell.Column);
            else if (cell.IsRowHead && IsRows())
                return _crBounds.ContainsRow(cell.Row);
            else
                return _crBounds.Contains(cell);
        }

        /// <summary>
        /// Gives one representative cell: the table head for All, Empty for no selection, and
        /// otherwise the rectangle's top-left cell.
        /// </summary>
        public Cell ContainedCell()
        {
            if (IsAll())
                return Cell.TableHead;
            else if (IsEmpty())
                return Cell.Empty;
            else
                return _crBounds.TopLeftCell();
        }

        public CellIterator CreateIterator() => new CellIterator(_crBounds);

        public CellSelection GetSelection() => new CellSelection(_cbsShape, _crBounds);

        /// <summary>
        /// A null argument leaves the selection as it is. Otherwise the bounds are clipped to the
        /// model's size and the count is taken from the clipped rectangle, but the shape flags are
        /// copied as given, without a refresh.
        /// </summary>
        public void SetSelection(CellSelection cellSelection)
        {
            if (cellSelection == null) return;
            _cbsShape = cellSelection.Shape;
            _crBounds = cellSelection.Bounds.ClipToShape(_cbsShape,_gridControl.Model.ColumnCount,_gridControl.Model.RowCount);
            _intCellCount = _crBounds.Size;
        }

        /// <summary>
        /// Two nulls are equal and a single null is not; otherwise shape and bounds must both
        /// match.
        /// </summary>
        public static bool Equals(ICellSelection x, ICellSelection y)
        {
            if (x == null && y == null)
                return true;

            if (x == null)
                return false;

            if (y == null)
                return false;

            if (x.Shape != y.Shape) return false;

            return x.Bounds.Equals(y.Bounds);
        }



        internal void CheckSelection(int columnCount, int rowCount)
        {
            // modify shape if needed.
            _crBounds = _crBounds.ClipToShape(_cbsShape, columnCount, rowCount);

            // Shape no longer Correct
            _intCellCount = _crBounds.Size;
            // Refreshes Single and Block from the new count, since clipping may have shrunk the
            // rectangle.
            UpdateShape();
        }

        internal void UpdateSelection(Cell cellTrailing, Cell cellLeading)
        {
            _cbsShape = CellBlockShape.None;

            // An empty leading cell clears the selection whatever the trailing cell is.
            if (cellLeading.IsEmpty)
            {
                _crBounds = CellRect.Empty;
                _intCellCount = 0;
                return;
            }

            // Bounds start as the whole table; the row range narrows only for a row head or a
            // cell, and the column range only for a column head or a cell. With 10 rows, a leading
            // column head at column 2 and a trailing column 4 give rows 0 to 9 and columns 2 to 4,
            // flagged Columns and, with more than one cell, Block.
            int top = 0;
            int bottom = _gridControl.Model.RowCount - 1;
            int left = 0;
            int right = _gridControl.Model.ColumnCount - 1;

            if (cellLeading.IsRowHead || cellLeading.IsCell)
            {
                top = Math.Min(cellLeading.Row, cellTrailing.Row);
                bottom = Math.Max(cellLeading.Row, cellTrailing.Row);
            }

            if (cellLeading.IsColumnHead || cellLeading.IsCell)
            {
                left = Math.Min(cellLeading.Column, cellTrailing.Column);
                right = Math.Max(cellLeading.Column, cellTrailing.Column);
            }

            _crBounds = new CellRect(top, bottom, left, right);
            _crBounds = _crBounds.ClipTo(_gridControl.Model.ColumnCount, _gridControl.Model.RowCount);


            // A table head leaves both ranges full and adds All.
            if (cellLeading.IsTableHead)
                _cbsShape |= CellBlockShape.All;

            if (cellLeading.IsRowHead)
                _cbsShape |= CellBlockShape.Rows;

            if (cellLeading.IsColumnHead)
                _cbsShape |= CellBlockShape.Columns;

            _intCellCount = _crBounds.Size;

            if (_intCellCount > 0)
            {
                if (_intCellCount == 1)
                    _cbsShape |= CellBlockShape.Single;
                else
                    _cbsShape |= CellBlockShape.Block;
            }
        }

        /// <summary>
        /// With no cells, Rows, Single and Block are cleared while All and Columns stay; one cell
        /// sets Single and clears Block; more than one sets Block and clears Single.
        /// </summary>
        void UpdateShape()
        {
            switch (_intCellCount)
            {
                case 0:
                    _cbsShape &= ~(CellBlockShape.Rows | CellBlockShape.Single | CellBlockShape.Block);
                    break;
                case 1:
                    _cbsShape |= CellBlockShape.Single;
                    _cbsShape &= ~CellBlockShape.Block;
                    break;
                default:
                    _cbsShape &= ~CellBlockShape.Single;
                    _cbsShape |= CellBlockShape.Block;
                    break;
            }
        }

    }

}
