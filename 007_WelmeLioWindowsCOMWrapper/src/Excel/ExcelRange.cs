/*
 * Wraps a spreadsheet range object given at construction and exposes its address, values,
 * formatting and layout as typed members, each forwarding to the base class's Binder. Members that
 * yield sub-ranges, fonts, or whole rows and columns pass the result through Wrap, so callers keep
 * working with wrapper types.
 */
using System;
using WelmeLio.Windows.COMWrapper.Excel.Common;
using WelmeLio.Windows.COMWrapper.Excel.Constant;
using WelmeLio.Windows.COMWrapper.Shared;

namespace WelmeLio.Windows.COMWrapper.Excel
{
    public class ExcelRange : ComObject
    {
        public ExcelRange(object com) : base(com) { }

        private Range _r => (Range)CObject;

        /// <summary>
        /// All five optional arguments are Type.Missing, so Excel applies its defaults for each.
        /// </summary>
        public string Address => Binder.Address(Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

        public object Value
        {
            get => Binder.Value;
            set => Binder.Value = value;
        }

        /// <summary>
        /// Excel counts items from 1 across the range, so this[1] is its first cell.
        /// </summary>
        public ExcelRange this[int index] => Wrap<ExcelRange>(Binder[index]);

        public ExcelRange this[int row, int col] => Wrap<ExcelRange>(Binder[row, col]);

        /// <summary>
        /// Row and column are relative to the range's top-left cell, so Cell(1, 1) is that cell.
        /// </summary>
        public ExcelRange Cell(int r, int c) => Wrap<ExcelRange>(Binder[r, c]);

        /// <summary>
        /// The array's dimensions should match the range's rows and columns.
        /// </summary>
        public void SetValues(object[,] values) => Binder.Value = values;

        /// <summary>
        /// A multi-cell range yields a 1-based two-dimensional array; a single cell yields a
        /// scalar, and the cast then throws.
        /// </summary>
        public object[,] GetValues() => (object[,])Binder.Value;

        /// <summary>
        /// Keeps the top-left cell: Resize(2, 3) on A1 covers A1:C2.
        /// </summary>
        public ExcelRange Resize(int rows, int cols) => Wrap<ExcelRange>(Binder.Resize(rows, cols));

        public ExcelFont Font => Wrap<ExcelFont>(Binder.Font);
        public string NumberFormatLocal
        {
            get => (string)Binder.NumberFormatLocal;
            set => Binder.NumberFormatLocal = value;
        }

        public XlHAlign HorizontalAlignment
        {
            get => (XlHAlign)Binder.HorizontalAlignment;
            set => Binder.HorizontalAlignment = value;
        }

        public XlVAlign VerticalAlignment
        {
            get => (XlVAlign)Binder.VerticalAlignment;
            set => Binder.VerticalAlignment = value;
        }

        public bool WrapText
        {
            get => Binder.WrapText;
            set => Binder.WrapText = value;
        }

        public int Orientation
        {
            get => (int)Binder.Orientation;
            set => Binder.Orientation = value;
        }

        public bool AddIndent
        {
            get => Binder.AddIndent;
            set => Binder.AddIndent = value;
        }

        public int IndentLevel
        {
            get => Binder.IndentLevel;
            set => Binder.IndentLevel = value;
        }

        public bool ShrinkToFit
        {
            get => Binder.ShrinkToFit;
            set => Binder.ShrinkToFit = value;
        }

        public bool MergeCells
        {
            get => Binder.MergeCells;
            set => Binder.MergeCells = value;
        }

        public double ColumnWidth
        {
            get => Binder.ColumnWidth;
            set => Binder.ColumnWidth = value;
        }

        public double RowHeight
        {
            get => Binder.RowHeight;
            set => Binder.RowHeight = value;
        }

        public ExcelRange EntireColumn => Wrap<ExcelRange>(Binder.EntireColumn);
        public ExcelRange EntireRow => Wrap<ExcelRange>(Binder.EntireRow);

        public void Select() => Binder.Select();

        /// <summary>
        /// Excel fits only whole rows or columns, so call this on EntireColumn or EntireRow.
        /// </summary>
        public void AutoFit() => Binder.AutoFit();
    }
}
