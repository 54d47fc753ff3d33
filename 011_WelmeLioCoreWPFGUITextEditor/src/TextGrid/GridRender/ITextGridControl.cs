/*
 * The grid's drawing is split in two: ITextGridControl gives a renderer the control's state, and
 * IGridRenderer draws with it and measures cell text. The renderer reads the control's model,
 * colour scheme, selection and DPI scale, along with fonts, column and row sizes, the first
 * visible scrollable indices and the visible counts, and the pointer and drag-fill state. It then
 * uses the rectangle getters to turn row and column indices into areas to paint.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.ColorScheme;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.GridRender
{
    /// <summary>
    /// The grid control as its renderer reads it: model, layout, fonts, scheme and pointer state.
    /// </summary>
    public interface ITextGridControl
    {
        IFastGridModel Model { get; }
        GridScheme ColorScheme { get; }
        TextGridSelection GridSelection { get; }
        DpiScale CurrentScale { get; }

        FontFamily CellFontFamily { get; }
        double CellFontSize { get; }
        FontStyle CellFontStyle { get; }
        FontWeight CellFontWeight { get; }
        double CellLineThicknessScaled { get; }
        double BlockPaddingScaled { get; }
        bool RowHeaderVisible { get; }

        SeriesSizesColumn ColumnSizes { get; }
        SeriesSizesRow RowSizes { get; }
        int FirstVisibleColumnScrollableIndex { get; }
        int FirstVisibleRowScrollableIndex { get; }
        int VisibleColumnCount { get; }
        int VisibleRowCount { get; }

        /// <summary>
        /// CurrentCell and MouseOverCell are ICell, while MouseOverRow and MouseOverColumn are
        /// nullable indices.
        /// </summary>
        ICell CurrentCell { get; }
        ICell MouseOverCell { get; }
        int? MouseOverRow { get; }
        int? MouseOverColumn { get; }
        /// <summary>
        /// This and CurrentHoverRegion are the only members here with setters, so whoever holds the
        /// interface can write hover results back into the control.
        /// </summary>
        bool MouseOverCellIsTrimmed { get; set; }
        Point? MouseCursorPoint { get; }
        List<TextGridControl.ActiveRegion> CurrentCellActiveRegions { get; }
        TextGridControl.ActiveRegion CurrentHoverRegion { get; set; }
        bool IsDragFillActive { get; }

        /// <summary>
        /// The drag-fill source is tested one cell at a time by row and column index, which sits
        /// beside the IsDragFillActive flag.
        /// </summary>
        bool IsDragFillSourceCell(int row, int column);
        Rect GetDragFillHandleRect();
        Rect GetGridHeaderRect();
        Rect GetRowHeaderRect(int row);
        Rect GetColumnHeaderRect(int column);
        Rect GetCellRect(int row, int column);
        Rect GetContentRect(Rect rect);
    }

    /// <summary>
    /// Draws the grid and measures cell text for the control.
    /// </summary>
    public interface IGridRenderer
    {
        /// <summary>
        /// DrawWrapped and DrawMaxLines are settings kept on the renderer, while each measuring
        /// method also takes its own maxLines argument, which defaults to null.
        /// </summary>
        bool DrawWrapped { get; set; }
        int? DrawMaxLines { get; set; }
        double SingleLineHeight { get; }

        void ClearCaches();
        int GetCellContentLines(ICellPresenter cell, double maxWidth);
        int GetCellContentLineCount(ICellPresenter cell, double maxWidth, int? maxLines = null);
        double GetCellContentWidth(ICellPresenter cell, double maxSize, int? maxLines = null);
        int MeasureTextLineCount(string text, double maxWidth, int? maxLines = null);
        double GetTextWidth(string text, double maxWidth, int? maxLines = null);
        /// <summary>
        /// The canvas size comes in as whole pixels, apart from the DpiScale that the control
        /// exposes.
        /// </summary>
        void RenderGrid(SkiaSharp.SKCanvas canvas, int pixelWidth, int pixelHeight);
    }
}
