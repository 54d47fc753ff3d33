/*
 * Builds the control and its helpers, then reads the DPI and applies the theme color scheme before
 * cell metrics are measured for the first time.
 */
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.WPFGUI.TextEditor.CodeEditor.Helper;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support;
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.ColorScheme;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid;

public partial class TextGridControl : UserControl, ITextGridView
{
    public TextGridControl()
    {
        InitializeComponent();

        // DPI is read before the series, because the column series takes its scale from it.
        _dpiScale = VisualTreeHelper.GetDpi(this);
        _rowSizes = new SeriesSizesRow(CalculateRowHeight);
        _columnSizes = new SeriesSizesColumn();

        _gridSelection = new TextGridSelection(this);
        _renderer = new GridRender.GridRendererSkia(this);

        // The drag timer starts disabled and ticks every 50 ms once a drag enables it.
        _dragTimer = new DispatcherTimer
        {
            IsEnabled = false,
            Interval = TimeSpan.FromMilliseconds(50),
        };

        _dragTimer.Tick += _dragTimer_Tick;

        _columnSizes.ScaleX = _dpiScale.DpiScaleX;
        VisibleRange = CellRect.Empty;

        ColorScheme = ThemeHelper.CreateCurrentGridScheme();

        // Runs last because it needs the renderer, both series and the DPI; with arrange false it
        // only attaches the row measure callbacks.
        RebuildCellMetrics(arrange: false);
    }
}
