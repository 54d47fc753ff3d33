/*
 * Paints a text grid onto a SkiaSharp canvas and measures cell text for layout. RenderGrid
 * resolves the colour scheme into a palette of pre-composed fills first. It then draws scrollable
 * cells, headers, frozen rows and columns, the corner cell, the selection outline and the
 * drag-fill handle in that order, so later layers cover earlier ones. Each cell goes through the
 * core RenderCell, which picks a cached fill, strokes grid lines and lays out text and image
 * blocks through RenderBlock. One shared text block and one shared paint carry settings from call
 * to call, so each measuring or painting step sets the options it needs before use.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using WelmeLio.Core.Text.Parsing.Splitter.Parsed;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Helper;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support;
using ColorScheme = WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.ColorScheme;
using SkiaSharp;
using SkiaSharp.Views.WPF;
using WelmeLio.Core.WPFGUI;
#pragma warning disable CS0169, CS0649, CS0414

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.GridRender;

public class GridRendererSkia : IGridRenderer
{
    /// <summary>
    /// Resolves image sources to drawable images at a requested pixel size; ClearCaches empties it
    /// along with the font measurements.
    /// </summary>
    private readonly ImageManager _imageCache = new ImageManager();
    private readonly ITextGridControl _gridControl;
    /// <summary>
    /// Null when the control does not implement ITextGridView; the model getters below still
    /// receive it through a null-forgiving operator.
    /// </summary>
    private readonly ITextGridView? _gridView;
    /// <summary>
    /// Chooses between wrapped measurement and painting (one text block with a width limit) and
    /// line-by-line handling (one painted line per split line).
    /// </summary>
    private bool _drawWrapped = false;
    /// <summary>
    /// Line limit applied to active-region widths and content widths when the caller passes none;
    /// null means no limit.
    /// </summary>
    private int? _drawMaxLines = 1;
    /// <summary>
    /// A single splitter shared by the measuring and painting loops; its WasCompleted flag is read
    /// after a painting loop that may stop early.
    /// </summary>
    private readonly TextSplitterLine _lineSplitter = new (true);
    /// <summary>
    /// Shared by every measure and paint call; its MaxWidth, EllipsisEnabled, MaxLines and
    /// MaxHeight persist between uses, so each caller sets all four before Clear and AddText.
    /// </summary>
    private readonly WelmeLio.Core.WPFGUI.Rendering.TextRender.TextBlock _textBlock;
    private readonly WelmeLio.Core.WPFGUI.Rendering.TextRender.TextPaintOptions _paintOptions;
    /// <summary>
    /// Built lazily from the control's font settings and dropped by ClearCaches so a font or DPI
    /// change takes effect.
    /// </summary>
    private WelmeLio.Core.WPFGUI.Rendering.TextRender.Style? _defaultStyle = null;
    /// <summary>
    /// One paint object reused for every fill, stroke and image draw; Style, Color, StrokeWidth and
    /// PathEffect are set before each draw that depends on them.
    /// </summary>
    private readonly SKPaint _renderPaint = new();
    /// <summary>
    /// Dash pattern of 5 units drawn, 4 units skipped, used for the selection outline while
    /// drag-fill is active.
    /// </summary>
    private readonly SKPathEffect _dragFillDash = SKPathEffect.CreateDash(new float[] { 5f, 4f }, 0f);
    private readonly PaintPalette _paintPalette = new();

    /// <summary>
    /// The colour-scheme colours resolved to sRGB SKColors once per repaint (see
    /// <see cref="PaintPalette"/>).
    /// </summary>
    private sealed class PaintPalette
    {
        // Highlight index of a cell: none, selected or current (current wins over selected).
        private const int HighlightNone = 0, HighlightSelected = 1, HighlightCurrent = 2;

        /// <summary>
        /// Kept to identify the renderer's own two schemes by reference; a different instance with
        /// the same colours counts as a custom scheme.
        /// </summary>
        private ColorScheme.CellScheme _gridCell = null!;
        private ColorScheme.CellScheme _headerCell = null!;
        /// <summary>
        /// Blend colours kept for the inline composition of custom schemes and presenter
        /// backgrounds, which cannot use the cached tables.
        /// </summary>
        private Color _frozenBlend, _hoverBlend;
        /// <summary>
        /// Kept as WPF colours so TextColor can match a requested font colour by equality and
        /// return the already-converted SKColor.
        /// </summary>
        private Color _gridFontColor, _headerFontColor;
        private SKColor _gridFont, _headerFont;

        // CellFill returns a pre-composed fill for a cell condition, cached here so the repaint hot path
        // does an index lookup instead of a WPF colour blend. States per scheme are 0-based: frozen is the
        // slowest-changing axis, hover the fastest, so a condition maps to [frozen, highlight, hover].
        private int _alternateCount;                 // 0 when the scheme has no alternate-row colours
        private SKColor[,,] _gridBaseFill = null!;   // [frozen, highlight, hover] for the regular grid cells
        private SKColor[,,,] _gridAltFill = null!;   // [altIndex, frozen, highlight, hover] for alternate-row cells
        private SKColor[,,] _headerFill = null!;     // [frozen, highlight, hover] for every header cell

        /// <summary>
        /// Plain fills and line colours read directly by the renderer while painting.
        /// </summary>
        public SKColor GridBackground, HeaderBackground, GridLine, SelectionLine;
        public SKColor ActiveHover, ActiveHoverSelected;

        /// <summary>Resolves the colour scheme's WPF colours to their final sRGB SKColors whenever the scheme changes.</summary>
        public void Build(ColorScheme.GridScheme scheme)
        {
            // Build runs at the start of every RenderGrid call, so all tables reflect the scheme
            // at the time of that repaint.
            var gridCell = scheme.GridCell;
            var headerCell = scheme.HeaderCell;
            _gridCell = gridCell;
            _headerCell = headerCell;

            _frozenBlend = scheme.FrozenBlendColor;
            _hoverBlend = scheme.MouseHoverBlendColor;

            _gridFontColor = gridCell.FontColor;
            _headerFontColor = headerCell.FontColor;
            // The converted font colours back the TextColor lookup, which avoids one conversion
            // per painted text block.
            _gridFont = SKHelper.ToSKColor(_gridFontColor);
            _headerFont = SKHelper.ToSKColor(_headerFontColor);

            GridBackground = SKHelper.ToSKColor(gridCell.BackgroundColor);
            HeaderBackground = SKHelper.ToSKColor(headerCell.BackgroundColor);
            GridLine = SKHelper.ToSKColor(scheme.GridLineColor);
            SelectionLine = SKHelper.ToSKColor(scheme.SelectionLineColor);
            ActiveHover = SKHelper.ToSKColor(scheme.ActiveRegionHoverFillColor);
            ActiveHoverSelected = SKHelper.ToSKColor(scheme.ActiveRegionHoverFillColorSelected);

            // Pre-compose every plain-cell fill per condition, so the repaint hot path does no WPF
            // colour blending. The condition axes are small: grid = 2 frozen x 3 highlight x 2 hover
            // (12 base fills) plus one 12-fill set per alternate-row colour (the alternated axis); the
            // header row is 2 x 3 x 2 = 12 (it never alternates).
            _gridBaseFill = Prepare(_gridBaseFill);
            // The base table covers cells in rows that have no alternate colour, or every grid
            // cell when the scheme defines no alternate colours.
            FillStates(_gridBaseFill, gridCell.BackgroundColor, gridCell);

            // A null array and an empty array both give a count of zero, and CellFill then never
            // reads _gridAltFill.
            Color[]? alternateColors = scheme.AlternateRowColors;
            _alternateCount = alternateColors == null ? 0 : alternateColors.Length;
            if (_alternateCount > 0)
            {
                // The alternate table is reallocated only when the number of alternate colours
                // changes; otherwise the existing array is overwritten in place.
                if (_gridAltFill == null || _gridAltFill.GetLength(0) != _alternateCount)
                    _gridAltFill = new SKColor[_alternateCount, 2, 3, 2];
                for (int alternate = 0; alternate < _alternateCount; alternate++)
                {
                    // Each alternate colour becomes the basis for its own 12 fills, composed with
                    // the same frozen, highlight and hover steps as the base table.
                    FillAlternate(alternate, alternateColors![alternate], gridCell);
                }
            }

            // Header cells use the header scheme's background as the basis and have no
            // alternate-row variant.
            _headerFill = Prepare(_headerFill);
            FillStates(_headerFill, headerCell.BackgroundColor, headerCell);
        }

        /// <summary>
        ///     The pre-computed background a scheme paints with. The two schemes the renderer uses get their
        ///     cached value; a custom scheme computes its background inline.
        /// </summary>
        public SKColor SchemeBackground(ColorScheme.CellScheme scheme)
        {
            // Reference checks pick the cached conversion; any other scheme instance is converted
            // on every call.
            if (ReferenceEquals(scheme, _gridCell)) return GridBackground;
            if (ReferenceEquals(scheme, _headerCell)) return HeaderBackground;
            return SKHelper.ToSKColor(scheme.BackgroundColor);
        }

        /// <summary>The pre-resolved SKColor for a font colour the renderer actually paints with.</summary>
        public SKColor TextColor(Color color)
        {
            // Two colour comparisons replace a conversion for the two common font colours; any
            // other colour is converted directly.
            if (color == _gridFontColor) return _gridFont;
            if (color == _headerFontColor) return _headerFont;
            return SKHelper.ToSKColor(color);
        }

        /// <summary>
        ///     The cached, fully pre-composed fill for a cell. Uses the caller's presenter background when
        ///     set, otherwise the cached per-scheme fill, so the repaint hot path does no blending at all.
        /// </summary>
        public SKColor CellFill(ICell cell, ColorScheme.CellScheme scheme, bool frozen,
            Color? presenterBackground, bool selected, bool current, bool hoverAxis)
        {
            // A presenter background bypasses the tables because its basis colour differs per
            // cell; frozen blending is not applied on that path.
            if (presenterBackground is {} background)
                return ComposePresenter(scheme, background, selected, current, hoverAxis);

            int frozenIndex = frozen ? 1 : 0;
            // Current takes precedence: a cell that is both selected and current gets index 2, not
            // 1.
            int highlight = current ? HighlightCurrent : selected ? HighlightSelected : HighlightNone;
            int hover = hoverAxis ? 1 : 0;

            // Unpresenter-background cells route through the pre-computed per-condition caches; the
            // header row shares one 12-fill set. Full pre-composition (not just the frozen/base colours)
            // so the repaint hot path does no WPF colour blending at all - alternate rows included.
            if (cell.IsCell && ReferenceEquals(scheme, _gridCell))
            {
                // Row indices below zero (header rows) skip the alternate table. Example with
                // three alternate colours: row 7 gives 7 % 3 = 1, so the second colour's block is
                // used.
                if (_alternateCount > 0 && cell.Row >= 0)
                {
                    int alternateIndex = cell.Row % _alternateCount;
                    return _gridAltFill[alternateIndex, frozenIndex, highlight, hover];
                }
                return _gridBaseFill[frozenIndex, highlight, hover];
            }
            // Header-scheme cells of any kind, including the corner and the row and column
            // headers, share the one header table.
            if (ReferenceEquals(scheme, _headerCell)) return _headerFill[frozenIndex, highlight, hover];

            // A genuinely custom scheme - compute it the same way as the cached paths.
            Color bg = scheme.BackgroundColor;
            // Mirrors Compose step by step, frozen blend then highlight blend then hover blend, so
            // a custom scheme gets the same result the tables would hold.
            if (frozen) bg = WPFGUI.Visuals.ColorScheme.Macro.ColorHelper.MixColor(_frozenBlend, 0.15, bg);
            Color fill = Colors.Transparent;
            if (current) fill = scheme.BackgroundColorCurrent;
            else if (selected) fill = scheme.BackgroundColorSelected;
            if (fill != Colors.Transparent) bg = WPFGUI.Visuals.ColorScheme.Macro.ColorHelper.MixColor(fill, 0.9, bg);
            if (hoverAxis) bg = WPFGUI.Visuals.ColorScheme.Macro.ColorHelper.MixColor(_hoverBlend, 0.25, bg);
            return SKHelper.ToSKColor(bg);
        }

        /// <summary>A per-cell presenter background keeps its own hue, blended the same way.</summary>
        private SKColor ComposePresenter(ColorScheme.CellScheme scheme, Color color, bool selected, bool current, bool hover)
        {
            // Same highlight and hover steps as Compose, applied to the presenter's colour instead
            // of a scheme background.
            Color fill = Colors.Transparent;
            if (current) fill = scheme.BackgroundColorCurrent;
            else if (selected) fill = scheme.BackgroundColorSelected;
            if (fill != Colors.Transparent) color = WPFGUI.Visuals.ColorScheme.Macro.ColorHelper.MixColor(fill, 0.9, color);
            if (hover) color = WPFGUI.Visuals.ColorScheme.Macro.ColorHelper.MixColor(_hoverBlend, 0.25, color);
            return SKHelper.ToSKColor(color);
        }

        /// <summary>
        ///     The reference fill pipeline for any scheme: FillStates and FillAlternate compose the cached
        ///     per-condition fills from it.
        /// </summary>
        private SKColor Compose(Color basis, bool frozen, int highlight, bool hover, ColorScheme.CellScheme cell)
        {
            // Blends are applied in a fixed order: frozen with weight 0.15, then the current or
            // selected colour with 0.9, then hover with 0.25. Changing the order changes every
            // cached fill.
            Color color = basis;

            if (frozen)
                color = WPFGUI.Visuals.ColorScheme.Macro.ColorHelper.MixColor(_frozenBlend, 0.15, color);

            Color fill = Colors.Transparent;
            if (highlight == HighlightCurrent) fill = cell.BackgroundColorCurrent;
            else if (highlight == HighlightSelected) fill = cell.BackgroundColorSelected;
            // A scheme whose current or selected colour is Transparent leaves that highlight level
            // equal to the unhighlighted one.
            if (fill != Colors.Transparent)
                color = WPFGUI.Visuals.ColorScheme.Macro.ColorHelper.MixColor(fill, 0.9, color);

            if (hover)
                color = WPFGUI.Visuals.ColorScheme.Macro.ColorHelper.MixColor(_hoverBlend, 0.25, color);

            return SKHelper.ToSKColor(color);
        }

        /// <summary>Fills a [frozen,highlight,hover] state block by running each state through Compose.</summary>
        private void FillStates(SKColor[,,] target, Color basis, ColorScheme.CellScheme cell)
        {
            // Index 1 on the frozen and hover axes means the condition is on; the highlight index
            // follows the HighlightNone, HighlightSelected and HighlightCurrent constants.
            for (int frozenIndex = 0; frozenIndex < 2; frozenIndex++)
                for (int highlight = 0; highlight < 3; highlight++)
                    for (int hover = 0; hover < 2; hover++)
                        target[frozenIndex, highlight, hover] = Compose(basis, frozenIndex == 1, highlight, hover == 1, cell);
        }

        /// <summary>Fills one alternate-row [frozen,highlight,hover] block, computed off that colour's own basis.</summary>
        private void FillAlternate(int index, Color basis, ColorScheme.CellScheme cell)
        {
            // Writes into the first dimension of _gridAltFill, which Build sized to the alternate
            // count before calling this.
            for (int frozenIndex = 0; frozenIndex < 2; frozenIndex++)
                for (int highlight = 0; highlight < 3; highlight++)
                    for (int hover = 0; hover < 2; hover++)
                        _gridAltFill[index, frozenIndex, highlight, hover] =
                            Compose(basis, frozenIndex == 1, highlight, hover == 1, cell);
        }

        /// <summary>Reuses the cached array when it still matches the frozen/highlight/hover shape, else allocates.</summary>
        private static SKColor[,,] Prepare(SKColor[,,]? current) =>
            current != null && current.GetLength(0) == 2 && current.GetLength(1) == 3 && current.GetLength(2) == 2
                ? current
                : new SKColor[2, 3, 2];
    }

    private WelmeLio.Core.WPFGUI.Rendering.TextRender.Style DefaultStyle
    {
        get
        {
            if (_defaultStyle == null)
            {
                // The control's font size is multiplied by the vertical DPI scale so measurements
                // and painting are in device pixels; for example, 12 at scale 1.5 gives 18.
                float fontSize = (float)(_gridControl.CellFontSize * _gridControl.CurrentScale.DpiScaleY);

                _defaultStyle = new WelmeLio.Core.WPFGUI.Rendering.TextRender.Style()
                {
                    FontFamily = _gridControl.CellFontFamily.Source,
                    FontSize = fontSize,
                    FontItalic = _gridControl.CellFontStyle.Equals(FontStyles.Italic) || _gridControl.CellFontStyle.Equals(FontStyles.Oblique),
                    FontWeight = _gridControl.CellFontWeight.ToOpenTypeWeight(),
                    FontWidth = SKFontStyleWidth.Normal
                };
            }
            return _defaultStyle;
        }
    }

    private double? _textHeight;
    private double _textHeightCalc = 0;
    private double? _textWidthThin;
    private Rect _rectSelection;
    private Rect _rectDragFillSource;
    private SKCanvas? _renderCanvas;

    private readonly bool _drawFPS = false;

    #region Public Methods
    /// <summary>
    /// The text block is configured for subpixel-antialiased edging with subpixel positioning and
    /// slight hinting; all painting goes through these options.
    /// </summary>
    internal GridRendererSkia(ITextGridControl gridControl)
    {
        _gridControl = gridControl;
        _gridView = gridControl as ITextGridView;
        _textBlock = new WelmeLio.Core.WPFGUI.Rendering.TextRender.TextBlock();
        _paintOptions = new WelmeLio.Core.WPFGUI.Rendering.TextRender.TextPaintOptions
        {
            Edging = SKFontEdging.SubpixelAntialias,
            SubpixelPositioning = true,
            Hinting = SKFontHinting.Slight
        };
    }

    public bool DrawWrapped
    {
        get => _drawWrapped;
        set => _drawWrapped = value;
    }

    public int? DrawMaxLines
    {
        get => _drawMaxLines;
        set => _drawMaxLines = value;
    }

    public double SingleLineHeight
    {
        get
        {
            // Measures "Hg" as one unwrapped line so the height spans an ascender and a descender;
            // the value is cached until ClearCaches. Unlike TextWidthThin it leaves the text
            // block's limits changed.
            if (!_textHeight.HasValue)
            {
                _textBlock.MaxWidth = null;
                _textBlock.EllipsisEnabled = false;
                _textBlock.MaxLines = 1;
                _textBlock.MaxHeight = null;
                _textBlock.Clear();
                _textBlock.AddText("Hg", DefaultStyle);
                _textHeight = _textBlock.MeasuredHeight;
            }
            return _textHeight.Value;
        }
    }

    /// <summary>
    /// Largest single-line height measured while painting the line-by-line path; it stays 0 until
    /// such a line is painted and is reset by ClearCaches.
    /// </summary>
    public double SingleLineHeightCalc
    {
        get => _textHeightCalc;
    }

    public double TextWidthThin
    {
        get
        {
            if (!_textWidthThin.HasValue)
            {
                // The current limits are saved and restored because ClippedText reads this
                // property between a caller's setup of the text block and its AddText call;
                // without the restore that caller would measure with these one-line, no-width
                // settings.
                var savedMaxWidth = _textBlock.MaxWidth;
                var savedEllipsis = _textBlock.EllipsisEnabled;
                var savedMaxLines = _textBlock.MaxLines;
                var savedMaxHeight = _textBlock.MaxHeight;
                _textBlock.MaxWidth = null;
                _textBlock.EllipsisEnabled = false;
                _textBlock.MaxLines = 1;
                _textBlock.MaxHeight = null;
                _textBlock.Clear();
                // The width of "i" serves as the narrowest character estimate, so dividing a cell
                // width by it gives an upper bound on the characters that can fit.
                _textBlock.AddText("i", DefaultStyle);
                _textWidthThin = _textBlock.MeasuredWidth;
                _textBlock.Clear();
                _textBlock.MaxWidth = savedMaxWidth;
                _textBlock.EllipsisEnabled = savedEllipsis;
                _textBlock.MaxLines = savedMaxLines;
                _textBlock.MaxHeight = savedMaxHeight;
            }
            return _textWidthThin.Value;
        }
    }

    public int GetCellContentLines(WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface.ICellPresenter? cell, double maxWidth)
    {
        // A null presenter gives 0, while a presenter with no text blocks still reports 1 line.
        // The result is the largest line count over its text blocks, measured with no line limit.
        if (cell == null)
            return 0;
        int maxLines = 1;
        for (int i = 0; i < cell.BlockCount; i++)
        {
            var block = cell.GetBlock(i);
            if (block.BlockType == WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant.CellSegmentType.Text)
            {
                string? text = block.TextData;
                if (text != null)
                {
                    int lineCount = GetTextLineCount(text, maxWidth, null);
                    if (lineCount > maxLines)
                        maxLines = lineCount;
                }
            }
        }
        return maxLines;
    }

    public int GetCellContentLineCount(WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface.ICellPresenter? cell, double maxWidth, int? maxLines = null)
    {
        if (cell == null)
            return 0;
        // Same search as GetCellContentLines, but the caller's line limit is passed to each
        // measurement so the count can be capped.
        int maxLinesFound = 1;
        for (int i = 0; i < cell.BlockCount; i++)
        {
            var block = cell.GetBlock(i);
            if (block.BlockType == WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant.CellSegmentType.Text)
            {
                string? text = block.TextData;
                if (text != null)
                {
                    int lineCount = GetTextLineCount(text, maxWidth, maxLines);
                    if (lineCount > maxLinesFound)
                        maxLinesFound = lineCount;
                }
            }
        }
        return maxLinesFound;
    }

    public double GetCellContentWidth(WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface.ICellPresenter? cell, double maxSize, int? maxLines = null)
    {
        if (cell == null)
            return 0;

        int count = cell.BlockCount;
        double cellContentWidth = 0;
        // Text widths fall back to the renderer's line limit when the caller gives none.
        int? linesToUse = maxLines ?? _drawMaxLines;
        for (int i = 0; i < count; i++)
        {
            var block = cell.GetBlock(i);
            if (block == null) continue;
            switch (block.BlockType)
            {
                case WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant.CellSegmentType.Text:
                    {
                        string? text = block.TextData;
                        if (string.IsNullOrEmpty(text)) continue;
                        // Block widths are summed without the block padding RenderCell inserts
                        // between blocks.
                        cellContentWidth += GetTextWidth(text, maxSize, linesToUse);
                    } break;
                case WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant.CellSegmentType.Image:
                    // Image widths are scaled by the vertical DPI factor, as in RenderBlock's
                    // image drawing.
                    cellContentWidth += block.ImageWidth * _gridControl.CurrentScale.DpiScaleY;
                    break;
            }
        }
        return cellContentWidth;
    }


    public void ClearCaches()
    {
        // Drops every cached measurement, so the next read of DefaultStyle, SingleLineHeight or
        // TextWidthThin measures again; _textHeightCalc restarts at 0.
        _defaultStyle = null;
        _textHeight = null;
        _textHeightCalc = 0;
        _textWidthThin = null;
        _imageCache.Clear();
    }

    /// <summary>
    /// Calculates total height of wrapped text.
    /// </summary>
    public double GetTextHeight(string text)
    {
        // In wrapped mode the full text is measured with no width, line or height limit. Otherwise
        // the height is the splitter's line count times SingleLineHeight; for example, 3 lines at
        // 16 give 48.
        if (_drawWrapped)
        {
            _textBlock.MaxWidth = null;
            _textBlock.EllipsisEnabled = false;
            _textBlock.MaxLines = null;
            _textBlock.MaxHeight = null;
            _textBlock.Clear();
            _textBlock.AddText(text, this.DefaultStyle);

            return _textBlock.MeasuredHeight;
        }
        else
        {
            int maxLines = 0;
            foreach (string _ in _lineSplitter.Split(text))
            {
                maxLines++;
            }
            return maxLines * SingleLineHeight;
        }
    }

    /// <summary>
    /// Calculates number of lines of wrapped text (or just line count if not wrapping).
    /// </summary>
    /// <param name="text">The text to calculate</param>
    /// <param name="maxWidth">The width of the available area</param>
    public int MeasureTextLineCount(string text, double maxWidth, int? maxLines = null)
    {
        // Always uses the measured wrapped count, whatever DrawWrapped is set to.
        return _GetTextLineCountWrapped(text, maxWidth, maxLines);
    }

    public int GetTextLineCount(string text, double maxWidth, int? maxLines = null)
    {
        // GetTextLineCount and GetTextWidth follow DrawWrapped, so layout measurement matches the
        // way RenderBlock will paint the text.
        if (_drawWrapped)
        {
            return _GetTextLineCountWrapped(text, maxWidth, maxLines);
        }
        else
        {
            return _GetTextLineCountLines(text, maxLines);
        }
    }

    public double GetTextWidth(string text, double maxWidth, int? maxLines = null)
    {
        if (_drawWrapped)
        {
            return _GetTextWidthWrapped(text, maxWidth);
        }
        else
        {
            return _GetTextWidthLines(text, maxWidth, maxLines);
        }
    }


    public void RenderGrid(SKCanvas canvas, int pixelWidth, int pixelHeight)
    {
        // Without a model nothing is painted, not even the background clear.
        if (_gridControl.Model == null) return;

        // Start time for the optional frames-per-second readout.
        DateTime now = DateTime.Now;

        try
        {
            // The canvas is held only for the duration of this call; RenderCell and RenderBlock
            // draw through it, and the finally block clears it.
            _renderCanvas = canvas;

            int firstColumn = _gridControl.FirstVisibleColumnScrollableIndex;
            int numFrozenColumns = _gridControl.ColumnSizes.FrozenCount;
            int numColumns = _gridControl.VisibleColumnCount;

            int firstRow = _gridControl.FirstVisibleRowScrollableIndex;
            int numFrozenRows = _gridControl.RowSizes.FrozenCount;
            int numRows = _gridControl.VisibleRowCount;

            // Resolve the (frozen) colour scheme to sRGB once per repaint, instead of converting the
            // WPF colours per cell on the hot paths below.
            _paintPalette.Build(_gridControl.ColorScheme);

            _renderCanvas.Clear(_paintPalette.GridBackground);
            // Sets the grid-line stroke width for every cell stroke; the selection outline later
            // changes it, and the next repaint sets it again here.
            _renderPaint.StrokeWidth = (float)_gridControl.CellLineThicknessScaled;
            // Emptied before the cell loops so RenderCell can build the selection and drag-fill
            // rectangles by union from the selected cells it paints.
            _rectSelection = Rect.Empty;
            _rectDragFillSource = Rect.Empty;

            // Draw cells
            for (int row = firstRow + numFrozenRows; row < (firstRow + numFrozenRows + numRows); row++)
            {
                for (int col = firstColumn; col < (firstColumn + numColumns); col++)
                {
                    if (row >= 0 && col >= 0 && row < _gridControl.Model.RowCount && col < _gridControl.Model.ColumnCount)
                        RenderCell(row, col, frozen: false);
                }
            }
            if (_gridControl.RowHeaderVisible)
            {
                for (int row = firstRow + numFrozenRows; row < (firstRow + numFrozenRows + numRows); row++)
                {
                    if (row >= 0 && row < _gridControl.Model.RowCount)
                        RenderRowHeader(row);
                }
            }

            // Draw column headers
            for (int col = firstColumn; col < (firstColumn + numColumns); col++)
            {
                if (col >= 0 && col < _gridControl.Model.ColumnCount)
                    RenderColumnHeader(col);
            }

            // Draw frozen rows
            for (int row = 0; row < numFrozenRows; row++)
            {
                for (int col = firstColumn; col < (firstColumn + numColumns); col++)
                {
                    if (col >= 0 && col < _gridControl.Model.ColumnCount)
                        RenderCell(row, col, frozen: true);
                }
            }

            // Draw frozen columns
            for (int col = 0; col < numFrozenColumns; col++)
            {
                for (int row = firstRow + numFrozenRows; row < (firstRow + numFrozenRows + numRows); row++)
                {
                    if (row >= 0 && row < _gridControl.Model.RowCount)
                        RenderCell(row, col, frozen: true);
                }
            }

            // Draw intersection of frozen rows and columns
            if (numFrozenRows > 0 && numFrozenColumns > 0)
            {
                for (int row = 0; row < numFrozenRows; row++)
                {
                    for (int col = 0; col < numFrozenColumns; col++)
                    {
                        RenderCell(row, col, frozen: true);
                    }
                }
            }

            // Draw frozen row headers
            for (int row = 0; row < numFrozenRows; row++)
            {
                RenderRowHeader(row);
            }

            // Draw frozen column headers
            for (int col = 0; col < numFrozenColumns; col++)
            {
                RenderColumnHeader(col);
            }

            // Draw grid header
            if (_gridControl.RowHeaderVisible)
            {
                RenderGridHeader();
            }

            // Draw selection and drag-fill lines
            if (_rectSelection != Rect.Empty)
            {
                _AdjustSelectionMargin(numFrozenColumns);

                // The drag-fill source overlay is captured layer-relative; the per-cell selection
                // lines are painted on the adjusted grid-relative rect. Re-base the overlay so it
                // tracks the same coordinate space (and only draws to the frozen-column boundary
                // when the layer scrolls past the source).
                if (_rectDragFillSource != Rect.Empty && _rectDragFillSource.Left < _rectSelection.Left)
                {
                    // Example: a selection left edge of 60 and a source of left 40, width 100
                    // gives shift 20, so the source becomes left 60, width 80.
                    double shift = _rectSelection.Left - _rectDragFillSource.Left;
                    _rectDragFillSource.Offset(shift, 0);
                    _rectDragFillSource.Width = Math.Max(0, _rectDragFillSource.Width - shift);
                }

                // Selection: an outline around the whole (dragged) region, dashed while drag-fill is active.
                _renderPaint.Style = SKPaintStyle.Stroke;
                _renderPaint.StrokeWidth = (float)(_gridControl.CellLineThicknessScaled * 2.0);
                _renderPaint.Color = _paintPalette.SelectionLine;
                _renderPaint.PathEffect = _gridControl.IsDragFillActive ? _dragFillDash : null;
                // Width and height are shrunk by one grid-line thickness before stroking the
                // doubled-width outline; for example, 200 by 40 with thickness 1 becomes 199 by
                // 39.
                _rectSelection.Width = Math.Max(0, _rectSelection.Width - _gridControl.CellLineThicknessScaled);
                _rectSelection.Height = Math.Max(0, _rectSelection.Height - _gridControl.CellLineThicknessScaled);
                _renderCanvas.DrawRect(_rectSelection.ToSKRect(), _renderPaint);

                // Drag-fill source: a second, solid outline marking the origin.
                if (_gridControl.IsDragFillActive && _rectDragFillSource != Rect.Empty)
                {
                    _rectDragFillSource.Width = Math.Max(0, _rectDragFillSource.Width - _gridControl.CellLineThicknessScaled);
                    _rectDragFillSource.Height = Math.Max(0, _rectDragFillSource.Height - _gridControl.CellLineThicknessScaled);
                    // The source outline is always solid, even while the main outline is dashed.
                    _renderPaint.PathEffect = null;
                    _renderCanvas.DrawRect(_rectDragFillSource.ToSKRect(), _renderPaint);
                }

                // The path effect is cleared so later strokes and fills are not dashed; the
                // rectangles are emptied for the next pass.
                _renderPaint.PathEffect = null;
                _rectSelection = Rect.Empty;
                _rectDragFillSource = Rect.Empty;
            }

            // Draw drag-fill handle
            Rect handleRect = _gridControl.GetDragFillHandleRect();
            if (!handleRect.IsEmpty)
            {
                _renderPaint.Style = SKPaintStyle.Fill;
                _renderPaint.Color = _paintPalette.SelectionLine;
                _renderCanvas.DrawRect(handleRect.ToSKRect(), _renderPaint);
            }

            // Paint FPS
            if (_drawFPS)
            {
                double msPaintTime = (DateTime.Now - now).TotalMilliseconds;
                // Frames per second from this paint's duration; for example, 8 ms gives 1000 / 8 =
                // 125.
                double fps = Math.Round(1000 / msPaintTime);

                SKFont fontText = new (SKTypeface.Default, size: 14, scaleX: 1, skewX: 0);
                _renderPaint.Style = SKPaintStyle.Fill;
                _renderPaint.Color = SKColors.Black;
                _renderPaint.TextAlign = SKTextAlign.Right;
                _renderCanvas.DrawText($"{fps:0.00} fps", pixelWidth - 150, pixelHeight - 50, fontText, _renderPaint);
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            // Clearing the canvas here ensures no drawing can reach it after the caller's paint
            // has ended.
            _renderCanvas = null;
        }
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    ///     Render the corner cell (between column and row headers).
    /// </summary>
    private void RenderGridHeader()
    {
        // The corner cell's address is the TableHead constant and it uses the header scheme,
        // painted as not frozen.
        var cellAddr = WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation.Cell.TableHead;
        var cellPresenter = _gridControl.Model!.GetGridHeader(_gridView!, GetCellStatus(cellAddr));
        var rect = _gridControl.GetGridHeaderRect();
        RenderCell(rect, cellAddr, cellPresenter, _gridControl.ColorScheme.HeaderCell, frozen: false);
    }

    /// <summary>
    ///     Render a column header cell.
    /// </summary>
    private void RenderColumnHeader(int col)
    {
        // A column header's address has the column and row -1; the Cell constructor takes the
        // column first.
        var cellAddr = new WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation.Cell(col, -1);
        var cellPresenter = _gridControl.Model!.GetColumnHeader(_gridView!, col, GetCellStatus(cellAddr));
        var rect = _gridControl.GetColumnHeaderRect(col);
        RenderCell(rect, cellAddr, cellPresenter, _gridControl.ColorScheme.HeaderCell, frozen: false);
    }

    /// <summary>
    ///     Render a row header cell.
    /// </summary>
    private void RenderRowHeader(int row)
    {
        // A row header's address has column -1 and the row.
        var cellAddr = new WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation.Cell(-1, row);
        var cellPresenter = _gridControl.Model!.GetRowHeader(_gridView!, row, GetCellStatus(cellAddr));
        var rect = _gridControl.GetRowHeaderRect(row);
        RenderCell(rect, cellAddr, cellPresenter, _gridControl.ColorScheme.HeaderCell, frozen: false);
    }

    /// <summary>
    ///     Render a data cell.
    /// </summary>
    private void RenderCell(int row, int col, bool frozen)
    {
        // The address is built column-first, while the model and rect getters take the row first.
        var cellAddr = new WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation.Cell(col, row);
        var cellPresenter = _gridControl.Model!.GetCell(_gridView!, row, col, GetCellStatus(cellAddr));
        var rect = _gridControl.GetCellRect(row, col);
        RenderCell(rect, cellAddr, cellPresenter, _gridControl.ColorScheme.GridCell, frozen);
    }

    private WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant.CellState GetCellStatus(WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces.ICell cellAddr)
    {
        // An empty address always yields None without consulting the selection, current cell or
        // mouse-over cell.
        if (cellAddr.IsEmpty)
            return WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant.CellState.None;

        // The three states are combined as flags; for example, a cell that is selected and current
        // but not under the mouse gets Selected | Current.
        return (_gridControl.GridSelection.IsCellSelected(cellAddr) ? WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant.CellState.Selected : 0)
            | (_gridControl.CurrentCell.Equals(cellAddr) ? WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant.CellState.Current : 0)
            | (_gridControl.MouseOverCell.Equals(cellAddr) ? WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant.CellState.Hover : 0);
    }

    /// <summary>
    ///     Core cell rendering logic.
    /// </summary>
    private void RenderCell(Rect rect, WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces.ICell cellAddr, WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface.ICellPresenter? cellPresenter, ColorScheme.CellScheme cellScheme, bool frozen)
    {
        // The content rectangle comes from the control, so padding inside the cell is defined
        // there; blocks are laid out within it.
        Rect contentRect = _gridControl.GetContentRect(rect);
        SKRect rectSkia = rect.ToSKRect();
        Color fontColor = cellScheme.FontColor;

        bool isSelected = false;
        bool isCurrent = false;
        var backgroundColor = default(Color?);
        bool hasBackgroundColor = false;

        if (cellPresenter != null)
        {
            // The hovered cell's trimmed flag, active regions and hover region are reset before
            // painting, so RenderBlock can rebuild them from this cell's blocks.
            if (cellPresenter.CellStatus.IsHover())
            {
                _gridControl.MouseOverCellIsTrimmed = false;
                _gridControl.CurrentCellActiveRegions.Clear();
                _gridControl.CurrentHoverRegion = null;
            }

            if (cellPresenter.BackgroundColor != null)
            {
                backgroundColor = cellPresenter.BackgroundColor.Value;
                hasBackgroundColor = true;
            }

            if (cellPresenter.CellStatus.IsSelected())
            {
                isSelected = true;
                // Union with an empty Rect yields the cell rect, so the first selected cell starts
                // the selection rectangle and later ones extend it.
                _rectSelection.Union(rect);
                if (_gridControl.IsDragFillSourceCell(cellAddr.Row, cellAddr.Column))
                    _rectDragFillSource.Union(rect);
            }

            if (cellPresenter.CellStatus.IsCurrent())
            {
                isCurrent = true;
            }
        }

        // Determine if this cell is on the hover axis. CellFill folds the hover blend into the cached
        // full conditional fill, so the render hot path does no WPF colour blending at all.
        bool hoverAxis = cellAddr.Row == _gridControl.MouseOverRow || cellAddr.Column == _gridControl.MouseOverColumn;
        var skBackground = _paintPalette.CellFill(cellAddr, cellScheme, frozen, backgroundColor, isSelected, isCurrent, hoverAxis);

        // Draw background
        if (hasBackgroundColor && cellAddr.IsTableHead)
        {
            _renderPaint.Style = SKPaintStyle.Fill;
            _renderPaint.Color = _paintPalette.SchemeBackground(cellScheme);
            _renderCanvas!.DrawRect(rectSkia, _renderPaint);
        }

        _renderPaint.Style = SKPaintStyle.Fill;
        _renderPaint.Color = skBackground;
        _renderCanvas!.DrawRect(rectSkia, _renderPaint);

        // Draw grid lines
        if (cellAddr.IsColumnHead || cellAddr.IsTableHead)
            rectSkia.Top -= (float)_gridControl.CellLineThicknessScaled;
        if (cellAddr.IsRowHead || cellAddr.IsTableHead || (!_gridControl.RowHeaderVisible && cellAddr.Column == 0))
            rectSkia.Left -= (float)_gridControl.CellLineThicknessScaled;

        _renderPaint.Style = SKPaintStyle.Stroke;
        // Selected cells outline in the selection colour and all others in the grid-line colour,
        // using the stroke width RenderGrid set.
        _renderPaint.Color = isSelected ? _paintPalette.SelectionLine : _paintPalette.GridLine;
        _renderCanvas.DrawRect(rectSkia, _renderPaint);

        // Draw cell content
        if (cellPresenter == null)
            return;

        int blockCount = cellPresenter.BlockCount;
        int rightAlignCount = cellPresenter.RightAlignBlockCount;
        // The last RightAlignBlockCount blocks are right-aligned; the rest flow left to right.
        int leftAlignCount = blockCount - rightAlignCount;

        double currentPos = contentRect.Left;
        double rightPos = contentRect.Right;
        bool truncated = false;

        // Left-aligned blocks
        for (int i = 0; i < leftAlignCount && currentPos < contentRect.Right; i++)
        {
            var block = cellPresenter.GetBlock(i);
            if (block == null) continue;
            if (i > 0) currentPos += _gridControl.BlockPaddingScaled;
            double consumed = RenderBlock(contentRect, cellAddr, cellPresenter, block.FontColor ?? fontColor, currentPos, rightPos, block, true, out truncated);
            currentPos += consumed;
        }

        // Right-aligned blocks
        for (int i = blockCount - 1; i >= blockCount - rightAlignCount && rightPos > contentRect.Left; i--)
        {
            var block = cellPresenter.GetBlock(i);
            if (block == null) continue;
            if (i < blockCount - 1) rightPos -= _gridControl.BlockPaddingScaled;
            double consumed = RenderBlock(contentRect, cellAddr, cellPresenter, block.FontColor ?? fontColor, currentPos, rightPos, block, false, out truncated);
            rightPos -= consumed;
        }

        // truncated holds the value from the last RenderBlock call made for this cell.
        if (cellPresenter.CellStatus.IsHover())
            _gridControl.MouseOverCellIsTrimmed = truncated;
    }

    /// <summary>
    ///     Render a single block (text or image) within a cell.
    /// </summary>
    private double RenderBlock(Rect rectContent, WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces.ICell cellAddr, WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface.ICellPresenter cellPresenter, Color cellTextColor,
        double leftPos, double rightPos, WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface.ICellPresenterSegment cellSegement, bool leftAlign, out bool truncated)
    {
        // A block is drawn unless it is set to HideWhenMouseOut and its cell is not hovered; such
        // blocks appear only under the mouse.
        bool hover = (cellSegement.MouseHoverBehaviour != WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant.MouseHoverBehaviours.HideWhenMouseOut) || cellPresenter.CellStatus.IsHover();
        // blockWidth is set only in the active-region branch, so hovered blocks with a command
        // parameter return their width, and other blocks return 0.
        double blockWidth = 0;

        // Calculate block bounds
        double top = rectContent.Top;
        double imageHeight = 0;

        truncated = false;
        // Example: a content height of 50 with lines of 16 gives 3 visible lines. Reading
        // SingleLineHeight here, before the text block is configured, also fills its cache, so the
        // later read in the single-line branch cannot reset MaxWidth.
        int lineCountVisible = (int)Math.Floor(rectContent.Height / SingleLineHeight);

        if (hover && cellSegement.CommandParameter != null)
        {
            // Column headers allow 5 lines for the active-region width; other cells use the
            // renderer's line limit.
            int? lines = cellAddr.IsColumnHead ? 5 : _drawMaxLines;

            switch (cellSegement.BlockType)
            {
                case WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant.CellSegmentType.Text:
                    double h = GetTextHeight(cellSegement.TextData!);
                    blockWidth = GetTextWidth(cellSegement.TextData!, rectContent.Width, lines);
                    imageHeight = h;
                    break;
                case WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant.CellSegmentType.Image:
                    imageHeight = cellSegement.ImageHeight;
                    blockWidth = cellSegement.ImageWidth;
                    break;
            }

            // The region starts at leftPos for left-aligned blocks, or ends at rightPos for
            // right-aligned ones, and uses the measured text height or the image's unscaled size.
            Rect rectActive = new Rect(
                (float)(leftAlign ? leftPos : rightPos - blockWidth),
                (float)top,
                (float)blockWidth,
                (float)imageHeight);

            // The region is grown by 1 on each side and then clipped to the content rect, so it
            // never extends past the cell's content area.
            rectActive = SKHelper.GrowSymmetrical(rectActive, 1, 1);
            rectActive.Intersect(rectContent);

            var region = new TextGridControl.ActiveRegion
            {
                CommandParameter = cellSegement.CommandParameter,
                Rect = rectActive,
                Tooltip = cellSegement.ToolTip
            };
            // Regions are added on each paint of the cell; RenderCell clears the list only for the
            // hovered cell.
            _gridControl.CurrentCellActiveRegions.Add(region);

            // Hit test for active region hover
            if (_gridControl.MouseCursorPoint.HasValue)
            {
                // When the mouse is inside the region it gets a highlight fill drawn before the
                // content, and it becomes the control's current hover region.
                if (rectActive.Contains(_gridControl.MouseCursorPoint.Value))
                {
                    _renderPaint.Style = SKPaintStyle.Fill;
                    _renderPaint.Color = cellPresenter.CellStatus.IsSelected() ? _paintPalette.ActiveHoverSelected : _paintPalette.ActiveHover;
                    _renderCanvas!.DrawRect(rectActive.ToSKRect(), _renderPaint);
                    _gridControl.CurrentHoverRegion = region;
                }
            }
        }

        // Render the block content
        switch (cellSegement.BlockType)
        {
            case WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant.CellSegmentType.Text:
                if (hover) // get full result from useful rect
                {
                    var sizeBlock = new SKPoint((float)leftPos, (float)top);

                    var style = DefaultStyle;
                    // The cached default style is the object changed here, with the block's
                    // colour, a transparent background and italic when the block or the control
                    // font asks for it.
                    style.TextColor = _paintPalette.TextColor(cellTextColor);
                    style.BackgroundColor = SKColors.Transparent;
                    style.FontItalic = cellSegement.IsItalic || _gridControl.CellFontStyle.Equals(FontStyles.Italic) || _gridControl.CellFontStyle.Equals(FontStyles.Oblique);

                    _textBlock.MaxWidth = (float)rectContent.Width;
                    _textBlock.Alignment = leftAlign ? WelmeLio.Core.WPFGUI.Rendering.TextRender.TextAlignment.Start : WelmeLio.Core.WPFGUI.Rendering.TextRender.TextAlignment.End;

                    // The wrapped path is skipped for column headers, which always paint line by
                    // line.
                    if (_drawWrapped && !cellAddr.IsColumnHead)
                    {
                        _textBlock.EllipsisEnabled = false;
                        _textBlock.MaxLines = null;
                        _textBlock.MaxHeight = (float)rectContent.Height;
                        _textBlock.Clear();
                        // The text is clipped to roughly the characters that fit in the visible
                        // lines, and MaxHeight stops layout at the content height; Truncated then
                        // reports whether text was cut.
                        _textBlock.AddText(ClippedText(cellSegement.TextData!, leftAlign, rectContent.Width, lineCountVisible), style);

                        _textBlock.Paint(_renderCanvas!, new SKPoint(sizeBlock.X, sizeBlock.Y), _paintOptions);
                        if (_textBlock.Truncated) truncated = true;
                    }
                    else
                    {
                        float _textHeightRendered = 0;
                        float _textHeightLine = (float)SingleLineHeight;
                        float _textHeightMeasured = 0;
                        // Each split line is painted as one ellipsised line and advanced by its
                        // measured height.
                        _textBlock.EllipsisEnabled = true;
                        _textBlock.MaxLines = 1;
                        _textBlock.MaxHeight = null;

                        foreach (string line in _lineSplitter.Split(cellSegement.TextData!))
                        {
                            // Painting stops once the painted height reaches the content height,
                            // so a line may start inside the content area and still extend below
                            // it.
                            if (_textHeightRendered >= rectContent.Height)
                                break;
                            // Blank or whitespace-only lines are not painted, but they still
                            // advance by one line height.
                            if (string.IsNullOrWhiteSpace(line))
                            {
                                _textHeightMeasured = _textHeightLine;
                            }
                            else
                            {
                                _textBlock.Clear();
                                _textBlock.AddText(ClippedText(line, leftAlign, rectContent.Width, 1), style);
                                _textBlock.Paint(_renderCanvas!, new SKPoint(sizeBlock.X, sizeBlock.Y), _paintOptions);
                                _textHeightMeasured = _textBlock.MeasuredHeight;
                                _textHeightCalc = Math.Max(_textHeightCalc, _textHeightMeasured);

                                // Truncation is detected by comparing the characters in text runs
                                // with the line's length; a line shortened by an ellipsis or by
                                // ClippedText yields fewer text characters.
                                if (_textBlock.FontRuns.Where(run => run.RunKind == WelmeLio.Core.WPFGUI.Rendering.TextRender.FontRunKind.Text).Sum(run => run.Length) < line.Length)
                                    truncated = true;
                            }

                            sizeBlock.Y += _textHeightMeasured;
                            _textHeightRendered += _textHeightMeasured;
                        }

                        // An incomplete split reported by the splitter also counts as truncation.
                        if (!_lineSplitter.WasCompleted)
                            truncated = true;
                    }
                }
                break;

            case WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant.CellSegmentType.Image:
                if (hover)
                {
                    // Width is scaled by the vertical DPI factor and height by the horizontal one.
                    float width = (float)(cellSegement.ImageWidth * _gridControl.CurrentScale.DpiScaleY);
                    float height = (float)(cellSegement.ImageHeight * _gridControl.CurrentScale.DpiScaleX);

                    // Images are centred vertically in the content; for example, a content height
                    // of 30 with an image 16 high starts 7 below the top.
                    var imagePoint = new SKPoint(
                        (float)(leftAlign ? leftPos : rightPos - width),
                        (float)(top + (rectContent.Height - height) / 2.0));
                    var rect = new SKRect(imagePoint.X, imagePoint.Y, imagePoint.X + width, imagePoint.Y + height);
                    // The cache is asked for the image at the scaled draw size.
                    var mirror = _imageCache.ResolveImage(cellSegement.ImageSource, width, height);

                    _renderCanvas!.DrawImage(mirror, rect, _renderPaint);
                }
                break;
        }

        return blockWidth;
    }

    #endregion Private Methods

    #region Text Measurement

    /// <summary>
    ///     Get number of lines, measuring text.
    /// </summary>
    /// <param name="text">The text to measure</param>
    private int _GetTextLineCountLines(string text, int? maxLines = null)
    {
        // A null maxLines makes the comparison false, so every line is counted; with maxLines 2,
        // text of 5 lines gives 2.
        int lines = 0;
        foreach (string _ in _lineSplitter.Split(text))
        {
            lines++;
            if (lines >= maxLines) break;
        }
        return lines;
    }

    /// <summary>
    ///     Get number of lines, using measurement.
    /// </summary>
    private int _GetTextLineCountWrapped(string text, double maxWidth, int? maxLines = null)
    {
        // Measures the clipped text wrapped at maxWidth and converts its height to lines by
        // rounding up; for example, 47 / 16 = 2.94 gives 3.
        _textBlock.MaxWidth = (float)maxWidth;
        _textBlock.EllipsisEnabled = false;
        _textBlock.MaxLines = maxLines;
        _textBlock.MaxHeight = null;
        _textBlock.Clear();
        _textBlock.AddText(ClippedText(text, true, maxWidth, maxLines), DefaultStyle);
        double height = _textBlock.MeasuredHeight;
        return (int)Math.Ceiling(height / SingleLineHeight);
    }

    private double _GetTextWidthLines(string text, double maxWidth, int? maxLines = null)
    {
        int lines = 0;
        double maxBlockWidth = 0;

        // Each line is measured as a single unwrapped line capped at maxWidth, and the widest one
        // is returned.
        _textBlock.MaxWidth = (float)maxWidth;
        _textBlock.EllipsisEnabled = false;
        _textBlock.MaxHeight = null;
        _textBlock.MaxLines = 1;

        foreach (string line in _lineSplitter.Split(text))
        {
            _textBlock.Clear();
            // ClippedText is given maxLines even though each measurement is one line, which widens
            // the character allowance by that factor.
            _textBlock.AddText(ClippedText(line, true, maxWidth, maxLines), DefaultStyle);
            var width = _textBlock.MeasuredWidth;
            maxBlockWidth = Math.Max(maxBlockWidth, width);

            lines++; // Don't bother going beyond maxLines for measuring
            if (lines >= maxLines) break;
        }

        return maxBlockWidth;
    }

    private double _GetTextWidthWrapped(string text, double maxWidth)
    {
        // Measures the whole text wrapped at maxWidth; MeasuredWidth is the width of the laid-out
        // text, not the width limit.
        _textBlock.MaxWidth = (float)maxWidth;
        _textBlock.EllipsisEnabled = false;
        _textBlock.MaxHeight = null;
        _textBlock.MaxLines = null;
        _textBlock.Clear();
        _textBlock.AddText(ClippedText(text, true, maxWidth, null), DefaultStyle);
        return _textBlock.MeasuredWidth;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private string ClippedText(string text, bool leftAlign, double cellWidth, int? maxLines)
    {
        // Null and empty text both become an empty string.
        if (string.IsNullOrEmpty(text)) return string.Empty;

        // Texts of 100 characters or fewer are never clipped and never trigger the TextWidthThin
        // measurement.
        if (text.Length <= 100) return text; // If text is sufficiently short, don't call the paint func at all, just return it.

        // Calculate rough max chars in cell, from cell width and measured width of a char
        // For performance, we only calculate paint the necessary area

        int maxChars = (int)Math.Ceiling(cellWidth / TextWidthThin); // A little generous to avoid trailing ellipses being clipped (and we don't actually care about the ellipses)
        // Example: a width of 120 with TextWidthThin 4 gives 30 characters, and maxLines 2 makes
        // it 60; a 150-character text then keeps its first 60 characters when left-aligned, or its
        // last 60 when right-aligned.
        if (maxLines != null) maxChars *= (int)maxLines;

        if (text.Length <= maxChars) return text;

        return leftAlign ? text.Substring(0, maxChars) : text.Substring(text.Length - maxChars);
    }

    #endregion

    #region Selection

    private void _AdjustSelectionMargin(int frozenColumns)
    {
        // For row selections the margin stays 0, so the outline is only moved if its left edge is
        // negative.
        double currentMarginX = 0;
        if (!_gridControl.GridSelection.IsRows())
        {
            Rect rectMargin;
            if (frozenColumns > 0)
            {
                // When the selection starts in a frozen column whose header lies at or right of
                // the outline's left edge, the outline is moved to that header's left edge. The
                // width is reduced by the shift plus one line thickness, and the method returns.
                if (_gridControl.GridSelection.Bounds.LeftColumn < frozenColumns)
                {
                    var rect = _gridControl.GetColumnHeaderRect(_gridControl.GridSelection.Bounds.LeftColumn);
                    if (rect.Left >= _rectSelection.Left)
                    {
                        double offset = rect.Left - _rectSelection.Left;
                        _rectSelection.Offset(offset, 0);
                        _rectSelection.Width = Math.Max(0, _rectSelection.Width - offset + _gridControl.CellLineThicknessScaled);
                        return;
                    }
                }
                // Otherwise the margin is the right edge of the last frozen column header, or the
                // corner cell's right edge when nothing is frozen, so the outline does not start
                // under the fixed area.
                rectMargin = _gridControl.GetColumnHeaderRect(frozenColumns - 1);
                currentMarginX = rectMargin.Right;
            }
            else
            {
                rectMargin = _gridControl.GetGridHeaderRect();
                currentMarginX = rectMargin.Right;
            }
        }
        if (currentMarginX > _rectSelection.Left)
        {
            // Example: a margin of 60 with a selection left of 40 and width 200 gives left 60 and
            // width 180; the width never goes below 0.
            double offset = currentMarginX - _rectSelection.Left;
            _rectSelection.Offset(offset, 0);
            _rectSelection.Width = Math.Max(0, _rectSelection.Width - offset);
        }
    }

    #endregion
}
