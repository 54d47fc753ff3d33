/*
 * Declares the control's dependency properties and the state properties that hosts bind to.
 * Property-changed callbacks route each change into the grid: a new model is detached, attached
 * and remeasured with NotifyRefresh; font changes rebuild cell metrics; a Selection set from
 * outside goes through SyncSelection; and turning editing or drag fill off cancels a running fill.
 * The DPI, color scheme, row-header and first-visible-index setters return early on unchanged
 * values, and otherwise remeasure or notify the model.
 */
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.WPFGUI.Enhancements.Behavior.HorizontalMouse;
using WelmeLio.Core.WPFGUI.FontManagment.Helper;
using WelmeLio.Core.WPFGUI.TextEditor.CodeEditor.Helper;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.CellEditor;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Events;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.GridRender;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Helper;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.ColorScheme;
using SkiaSharp.Views.Desktop;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid;

/// <summary>
/// Spreadsheet-style WPF presenter over an <see cref="IFastGridModel"/>.
/// </summary>
public partial class TextGridControl : UserControl, ITextGridView, GridRender.ITextGridControl
{
    #region Public Dependency Objects

    public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
        nameof(Model), typeof(IFastGridModel), typeof(TextGridControl), new PropertyMetadata(null, OnModelPropertyChanged));

    public static readonly DependencyProperty CellFontFamilyProperty = DependencyProperty.Register(
        nameof(CellFontFamily), typeof(FontFamily), typeof(TextGridControl),
        new PropertyMetadata(SystemFonts.MessageFontFamily, OnCellFontPropertyChanged));
    public static readonly DependencyProperty CellFontSizeProperty = DependencyProperty.Register(
        nameof(CellFontSize), typeof(double), typeof(TextGridControl),
        new PropertyMetadata(SystemFonts.MessageFontSize, OnCellFontPropertyChanged));
    public static readonly DependencyProperty CellFontStyleProperty = DependencyProperty.Register(
        nameof(CellFontStyle), typeof(FontStyle), typeof(TextGridControl),
        new PropertyMetadata(FontStyles.Normal, OnCellFontPropertyChanged));
    public static readonly DependencyProperty CellFontWeightProperty = DependencyProperty.Register(
        nameof(CellFontWeight), typeof(FontWeight), typeof(TextGridControl),
        new PropertyMetadata(FontWeights.Normal, OnCellFontPropertyChanged));

    public static readonly DependencyProperty ColumnContextMenuProperty = DependencyProperty.Register(nameof(ColumnContextMenu), typeof(ContextMenu), typeof(TextGridControl));
    public static readonly DependencyProperty RowContextMenuProperty = DependencyProperty.Register(nameof(RowContextMenu), typeof(ContextMenu), typeof(TextGridControl));
    public static readonly DependencyProperty EditorContextMenuProperty = DependencyProperty.Register(nameof(EditorContextMenu), typeof(ContextMenu), typeof(TextGridControl));

    public static readonly DependencyProperty SelectionProperty = DependencyProperty.Register(
        nameof(Selection), typeof(CellSelection), typeof(TextGridControl), new PropertyMetadata(null, OnSelectionPropertyChanged));
    public static readonly DependencyProperty VisibleRangeProperty = DependencyProperty.Register(
        nameof(VisibleRange), typeof(CellRect), typeof(TextGridControl), new PropertyMetadata(default(CellRect)));

    /// <summary>
    /// A new grid starts read-only, with drag fill off, the row header shown and single-line rows.
    /// </summary>
    public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
        nameof(IsReadOnly), typeof(bool), typeof(TextGridControl), new PropertyMetadata(true, OnIsReadOnlyChanged));
    public static readonly DependencyProperty IsDragFillEnabledProperty = DependencyProperty.Register(
        nameof(IsDragFillEnabled), typeof(bool), typeof(TextGridControl), new PropertyMetadata(false, OnIsDragFillEnabledChanged));
    public static readonly DependencyProperty ShowRowHeaderProperty = DependencyProperty.Register(
        nameof(ShowRowHeader), typeof(bool), typeof(TextGridControl), new PropertyMetadata(true, OnShowRowHeaderPropertyChanged));

    public static readonly DependencyProperty LineResizeModeProperty = DependencyProperty.Register(
        nameof(LineResizeMode), typeof(LineSizeMode), typeof(TextGridControl), new PropertyMetadata(LineSizeMode.Single, OnLineResizeModePropertyChanged));

    #endregion

    #region Dependency Object Handlers

    private static void OnModelPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        if (dependencyObject is TextGridControl control)
        {
            control.OnModelChanged();
        }
    }

    private void OnModelChanged()
    {
        // Setting the same model again neither detaches nor reattaches it.
        if (Equals(_model, Model))
        {
            return;
        }

        // A running fill is cancelled against the old model before that model is detached, because
        // FinishDragFill calls _model.
        FinishDragFill(false);

        if (_model != null)
        {
            _model.DetachView(this);
        }

        _model = Model;

        if (_model != null)
        {
            _model.AttachView(this);
        }

        // NotifyRefresh rereads the counts, so a null model leaves an empty grid.
        NotifyRefresh();
    }

    private static void OnCellFontPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        if (dependencyObject is TextGridControl control)
        {
            // A change to any of the four font properties rebuilds metrics and rearranges rows and
            // scroll bars.
            control.RebuildCellMetrics(arrange: true);
        }
    }

    private static void OnSelectionPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        if (dependencyObject is TextGridControl control)
        {
            // A value that is not a CellSelection is passed on as null.
            control.SyncSelection(e.NewValue as CellSelection);
        }
    }

    private static void OnIsReadOnlyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        if (dependencyObject is not TextGridControl control)
        {
            return;
        }

        // Turning read-only on cancels a running fill and restores its source selection. The
        // redraw runs in both directions so the handle appears or disappears.
        if ((bool)e.NewValue)
        {
            control.FinishDragFill(false);
        }

        control.InvalidateView();
    }

    private static void OnIsDragFillEnabledChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        if (dependencyObject is not TextGridControl control)
        {
            return;
        }

        if (!(bool)e.NewValue)
        {
            // Turning drag fill off cancels a running fill the same way.
            control.FinishDragFill(false);
        }

        control.InvalidateView();
    }

    private static void OnShowRowHeaderPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        if (dependencyObject is TextGridControl control)
        {
            // Routed through the RowHeaderVisible setter, which returns early when nothing
            // changed.
            control.RowHeaderVisible = (bool)e.NewValue;
        }
    }

    private static void OnLineResizeModePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        if (dependencyObject is TextGridControl control)
        {
            control.OnLineSizeModeChanged();
        }
    }

    #endregion

    #region Grid Properties

    public IFastGridModel Model
    {
        get => (IFastGridModel)GetValue(ModelProperty);
        set => SetValue(ModelProperty, value);
    }
    #endregion

    #region Visual Properties
    public FontFamily CellFontFamily
    {
        get => (FontFamily)GetValue(CellFontFamilyProperty);
        set => SetValue(CellFontFamilyProperty, value);
    }
    public double CellFontSize
    {
        get => (double)GetValue(CellFontSizeProperty);
        set => SetValue(CellFontSizeProperty, value);
    }
    public FontStyle CellFontStyle
    {
        get => (FontStyle)GetValue(CellFontStyleProperty);
        set => SetValue(CellFontStyleProperty, value);
    }
    public FontWeight CellFontWeight
    {
        get => (FontWeight)GetValue(CellFontWeightProperty);
        set => SetValue(CellFontWeightProperty, value);
    }

    public ContextMenu ColumnContextMenu
    {
        get => (ContextMenu)GetValue(ColumnContextMenuProperty);
        set => SetValue(ColumnContextMenuProperty, value);
    }
    public ContextMenu RowContextMenu
    {
        get => (ContextMenu)GetValue(RowContextMenuProperty);
        set => SetValue(RowContextMenuProperty, value);
    }
    public ContextMenu EditorContextMenu
    {
        get => (ContextMenu)GetValue(EditorContextMenuProperty);
        set => SetValue(EditorContextMenuProperty, value);
    }
    #endregion

    #region Behavior Properties
    public CellSelection Selection
    {
        get => (CellSelection)GetValue(SelectionProperty);
        set => SetValue(SelectionProperty, value);
    }
    public CellRect VisibleRange
    {
        get => (CellRect)GetValue(VisibleRangeProperty);
        set => SetValue(VisibleRangeProperty, value);
    }
    public bool IsReadOnly
    {
        get => (bool)GetValue(IsReadOnlyProperty);
        set => SetValue(IsReadOnlyProperty, value);
    }
    public bool IsDragFillEnabled
    {
        get => (bool)GetValue(IsDragFillEnabledProperty);
        set => SetValue(IsDragFillEnabledProperty, value);
    }
    public bool ShowRowHeader
    {
        get => (bool)GetValue(ShowRowHeaderProperty);
        set => SetValue(ShowRowHeaderProperty, value);
    }
    public LineSizeMode LineResizeMode
    {
        get => (LineSizeMode)GetValue(LineResizeModeProperty);
        set => SetValue(LineResizeModeProperty, value);
    }
    #endregion

    /// <summary>
    /// The grid counts as editing exactly while the inline editor is visible.
    /// </summary>
    public bool IsEditing => textEditor.Visibility == Visibility.Visible;
    public string EditingCellValue => textEditor.Value;

    #region Grid State

    public DpiScale CurrentScale
    {
        get => _dpiScale;
        set
        {
            if (Equals(_dpiScale, value))
            {
                return;
            }

            _dpiScale = value;
            // ScaleX is updated before the metrics are rebuilt; Grid_UpdateSize then reapplies
            // size limits, rows and scroll bars.
            if (_columnSizes != null)
            {
                _columnSizes.ScaleX = _dpiScale.DpiScaleX;
            }

            RebuildCellMetrics(arrange: false);

            if (_columnSizes != null && _rowSizes != null)
            {
                Grid_UpdateSize();
            }
        }
    }

    public GridScheme ColorScheme
    {
        get
        {
            // The first read builds a scheme from the current theme and sets the control
            // background from its cell color.
            if (_gridColorScheme == null)
            {
                _gridColorScheme = ThemeHelper.CreateCurrentGridScheme();
                Background = new SolidColorBrush(_gridColorScheme.GridCell.BackgroundColor);
            }

            return _gridColorScheme;
        }
        set
        {
            using (CreateInvalidationContext())
            {
                // Null clears both the scheme and the background, so the next read builds a theme
                // scheme again.
                if (value == null)
                {
                    _gridColorScheme = null;
                    Background = null;
                }
                else
                {
                    // A new GridScheme is built from the value passed in, and the background
                    // follows its cell color.
                    _gridColorScheme = new GridScheme(value);
                    Background = new SolidColorBrush(_gridColorScheme.GridCell.BackgroundColor);
                }

                _Invalidate();
            }
        }
    }

    public bool RowHeaderVisible
    {
        get => _rowHeaderVisible;
        set
        {
            if (_rowHeaderVisible == value)
            {
                return;
            }

            _rowHeaderVisible = value;
            // The header width, frozen-column limit and scroll bars are recomputed inside one
            // scope.
            using (CreateInvalidationContext())
            {
                RecalculateHeaderSize();
                UpdateColumnSeries();
                PresentScroll();
            }
        }
    }

    public int FirstVisibleColumnScrollableIndex
    {
        get => _firstVisibleColumnScrollableIndex;
        set
        {
            if (_firstVisibleColumnScrollableIndex == value)
            {
                return;
            }

            _firstVisibleColumnScrollableIndex = value;
            // The column measure window follows the first visible column.
            UpdateColumnMeasureRanges();
        }
    }

    public int FirstVisibleRowScrollableIndex
    {
        get => _firstVisibleRowScrollableIndex;
        set
        {
            if (_firstVisibleRowScrollableIndex == value)
            {
                return;
            }

            _firstVisibleRowScrollableIndex = value;
            // The model is notified of each change to the top row.
            if (_model != null)
            {
                _model.TopRowVisibleChanged(_firstVisibleRowScrollableIndex);
            }
        }
    }

    public ICell CurrentCell
    {
        get => _currentCell;
        // The setter goes through MoveCurrentCell, so the cell is clamped, selected and scrolled
        // into view; with Shift held it extends the selection.
        internal set => MoveCurrentCell(value.Row, value.Column, false);
    }

    public ICell MouseOverCell => _mouseOverCell;

    public TextGridSelection GridSelection => _gridSelection;

    public bool IsDragFillActive => _dragFillActive;

    #endregion
}
