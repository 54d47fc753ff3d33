/*
 * Dispatch-only COM view of an Excel cell range: values, formats, alignment, wrapping, merging,
 * sizes, cell indexing, and related ranges from Resize, EntireColumn and EntireRow.
 */
using System;
using System.Runtime.InteropServices;

namespace WelmeLio.Windows.COMWrapper.Excel.Common
{
    [ComImport, Guid("00020846-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    interface Range
    {
        /// <summary>
        /// All five address options are object so callers can pass Type.Missing for any left to
        /// Excel's defaults.
        /// </summary>
        string Address(object rowAbsolute, object columnAbsolute, object referenceStyle, object external, object relativeTo);
        // プロパティ
        object Value { get; set; }
        Range Cells { get; }
        Range this[object index] { get; }
        Range this[object row, object col] { get; }
        int Row { get; }
        int Column { get; }
        object NumberFormatLocal { get; set; }
        /// <summary>
        /// Font comes back as a plain object and must be cast to the Font interface to reach name,
        /// size and bold.
        /// </summary>
        object Font { get; }
        object HorizontalAlignment { get; set; }
        object VerticalAlignment { get; set; }
        bool WrapText { get; set; }
        object Orientation { get; set; }                    //"XlOrientation"
        bool AddIndent { get; set; }
        int IndentLevel { get; set; }
        bool ShrinkToFit { get; set; }
        bool MergeCells { get; set; }
        double ColumnWidth { get; set; }
        double RowHeight { get; set; }
        // メソッド
        Range EntireColumn { get; }
        Range EntireRow { get; }
        void Select();
        Range Resize(object rowSize, object columnSize);
        void AutoFit();
    }
}
