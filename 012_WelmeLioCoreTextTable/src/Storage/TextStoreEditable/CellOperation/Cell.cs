/*
 * Identifies a position in a text table as an immutable column/row pair, where -1 on an axis
 * stands for a header rather than a data cell and Int32.MinValue on both axes marks the Empty
 * sentinel. Every public constructor and factory floors coordinates at -1, so Empty can only come
 * from its static field, and the Is* properties classify a value by these ranges. Navigation
 * methods return new values instead of changing this one. Equality, hashing and row-major ordering
 * let cells serve as dictionary keys and be sorted.
 */
using System;
using System.Text;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation
{
    public struct Cell : Interfaces.ICell, IComparable
    {
        /// <summary>
        /// Both coordinates are -1: the corner above the row headers and left of the column
        /// headers.
        /// </summary>
        public readonly static Cell TableHead = new Cell(false);
        /// <summary>
        /// Int32.MinValue lies below the -1 floor the public constructors enforce, so no computed
        /// cell can equal Empty.
        /// </summary>
        public readonly static Cell Empty = new Cell(true);

        private readonly int _intRow;
        private readonly int _intColumn;

        private Cell(bool empty)
        {
            if (empty)
            {
                _intColumn = Int32.MinValue;
                _intRow = Int32.MinValue;
            }
            else
            {
                _intColumn = -1;
                _intRow = -1;
            }
        }

        public Cell(Interfaces.ICell cellSource)
        {
            // Anything below -1 from the source becomes the header index; for example, a source at
            // column -5 gives column -1.
            _intColumn = Math.Max(-1, cellSource.Column);
            _intRow = Math.Max(-1, cellSource.Row);
        }

        public Cell(int nColumn, int nRow)
        {
            _intColumn = Math.Max(-1, nColumn);
            _intRow = Math.Max(-1, nRow);
        }

        #region Property

        public int Row
        {
            get { return _intRow; }
        }

        public int Column
        {
            get { return _intColumn; }
        }

        public bool IsCell
        {
            get { return (_intColumn > -1 && _intRow > -1); }
        }

        public bool IsRowHead
        {
            get { return (_intColumn == -1 && _intRow > -1); }
        }

        public bool IsColumnHead
        {
            get { return (_intColumn > -1 && _intRow == -1); }
        }

        public bool IsTableHead
        {
            get { return (_intColumn == -1 && _intRow == -1); }
        }

        public bool IsEmpty
        {
            get { return (_intColumn == Int32.MinValue && _intRow == Int32.MinValue); }
        }

        public bool HasRow
        {
            get { return _intRow > -1; }
        }

        public bool HasColumn
        {
            get { return _intColumn > -1; }
        }

        #endregion

        #region Function

        public bool TestCell(int row, int col)
        {
            return _intRow == row && _intColumn == col;
        }

        /// <summary>
        /// Goes through the clamping constructor, so a row below -1 becomes -1 and the result turns
        /// into a column head.
        /// </summary>
        public Cell ChangeRow(int row)
        {
            return new Cell(_intColumn, row);
        }

        public Cell ChangeColumn(int col)
        {
            return new Cell(col, _intRow);
        }

        /// <summary>
        /// Offsets are added and floored at -1, with no upper bound; for example, (2,0).Shift(0,-3)
        /// gives (2,-1), a column head.
        /// </summary>
        public Cell Shift(int colOffset, int rowOffset)
        {
            int intColumn = Math.Max(-1, _intColumn + colOffset);
            int intRow = Math.Max(-1, _intRow + rowOffset);
            return new Cell(intColumn, intRow);
        }

        /// <summary>
        /// Keeps headers at -1 but pulls coordinates past the table back to the last index; for
        /// example, (7,-1) clipped to 5 columns gives (4,-1). A table with no columns or no rows
        /// yields Empty.
        /// </summary>
        public Cell ClipTo(int columnCount, int rowCount)
        {
            if (columnCount <= 0 || rowCount <= 0)
            {
                return Empty;
            }
            int intColumn = Math.Max(-1, _intColumn);
            intColumn = Math.Min(columnCount - 1, intColumn);
            int intRow = Math.Max(-1, _intRow);
            intRow = Math.Min(rowCount - 1, intRow);
            return new Cell(intColumn, intRow);
        }

        /// <summary>
        /// Unlike ClipTo, this floors at 0, so headers land on the first data cell; for example,
        /// TableHead clipped to 3x3 gives (0,0).
        /// </summary>
        public Cell ClipToRect(int columnCount, int rowCount)
        {
            if (columnCount <= 0 || rowCount <= 0)
            {
                return Empty;
            }
            int intColumn = Math.Max(0, _intColumn);
            intColumn = Math.Min(columnCount - 1, intColumn);
            int intRow = Math.Max(0, _intRow);
            intRow = Math.Min(rowCount - 1, intRow);
            return new Cell(intColumn, intRow);
        }

        /// <summary>
        /// Returns the caller's label for the corner and row heads, "-" for Empty, and otherwise
        /// the one-based column number, so column 0 prints as "1".
        /// </summary>
        public string MakeColumnName(string strAllName)
        {
            if (IsTableHead || IsRowHead)
            {
                return strAllName;
            }
            if (IsEmpty)
            {
                return "-";
            }
            return string.Format("{0}", _intColumn + 1);
        }

        /// <summary>
        /// Works like MakeColumnName on the row axis: column heads and the corner get the label,
        /// and data rows print one-based.
        /// </summary>
        public string MakeRowName(string strAllName)
        {
            if (IsTableHead || IsColumnHead)
            {
                return strAllName;
            }
            if (IsEmpty)
            {
                return "-";
            }
            return string.Format("{0}", _intRow + 1);
        }

        #endregion

        /// <summary>
        /// Prints the column before the row; for example, "[2,-1]" is the head of the third column.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            sb.Append(_intColumn);
            sb.Append(",");
            sb.Append(_intRow);
            sb.Append("]");
            return sb.ToString();
        }

        public static Cell FromICell(Interfaces.ICell cellSource)
        {
            return new Cell(cellSource.Column, cellSource.Row);
        }

        public static Cell RowCell(int nRow)
        {
            return new Cell(-1, nRow);
        }

        public static Cell ColumnCell(int nColumn)
        {
            return new Cell(nColumn, -1);
        }

        #region For Dictionary

        #region IEquatable<ICell> Members

        /// <summary>
        /// Matches any ICell implementation by coordinates alone, not only Cell values.
        /// </summary>
        public bool Equals(Interfaces.ICell other)
        {
            return other.Column == _intColumn && other.Row == _intRow;
        }

        #endregion

        /// <summary>
        /// Null and objects that are not ICell compare unequal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (Object.ReferenceEquals(null, obj)) return false;
            var cellOther = obj as Interfaces.ICell;
            if (Object.ReferenceEquals(null, cellOther)) return false;
            return this.Equals(cellOther);
        }

        /// <summary>
        /// The unchecked block lets column*397 wrap instead of throwing on overflow.
        /// </summary>
        public override int GetHashCode() // needed for dictionary
        {
            unchecked
            {
                return (_intColumn*397) ^ _intRow;
            }
        }

        public static bool operator ==(Cell cellLeft, Cell cellRight)
        {
            return cellLeft.Equals(cellRight);
        }

        public static bool operator !=(Cell cellLeft, Cell cellRight)
        {
            return !cellLeft.Equals(cellRight);
        }

        #endregion

        #region Implement IComparable
        /// <summary>
        /// Orders cells by row first and then by column, in reading order; for example, (5,1)
        /// against (0,2) gives 1-2 = -1, so (5,1) sorts first.
        /// </summary>
        public int CompareTo(Interfaces.ICell obj)
        {
            int intCompare = _intRow - obj.Row;
            if (intCompare == 0) intCompare = _intColumn - obj.Column;
            return intCompare;
        }

        /// <summary>
        /// The cast throws InvalidCastException when obj is not an ICell.
        /// </summary>
        int IComparable.CompareTo(Object obj)
        {
            return this.CompareTo((Interfaces.ICell)obj);
        }
        #endregion
    }
}
