/*
 * Derives a complete GridScheme from four base colors (background, foreground, accent and type
 * hint) and a dark mode flag. Callers set the properties first and then call CreateScheme.
 * CreateScheme builds the body and header CellSchemes and the two-entry row color array through
 * private helpers, then fills the line, hover and frozen colors. Every color is computed at call
 * time, so a returned scheme does not follow later changes to the factory. Each helper branches on
 * dark mode and reads the same ContrastShift, which offsets the third SetSL argument.
 */
using System.Windows.Media;
using RWF = WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Macro;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.ColorScheme.Macro
{
    public class SchemaFactory
    {
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// Public Props
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        public bool DarkMode { get => _darkMode; set => _darkMode = value; }
        public Color ColorBack
        {
            get => _colorBack;
            set
            {
                _colorBack = value;
                // Changing the background or accent clears the cached shift, so the next
                // ContrastShift read computes it again.
                _contrastShift = null;
            }
        }
        public Color ColorFore { get => _colorFore; set => _colorFore = value; }
        public Color ColorAccent
        {
            get => _colorAccent;
            set
            {
                _colorAccent = value;
                _contrastShift = null;
            }
        }
        public Color ColorTypeHint { get => _colorTypeHint; set => _colorTypeHint = value; }
        /// <summary>
        /// Computed lazily and cached in _contrastShift. As written, the getter yields 0.0 whenever
        /// the cache is empty, and nothing else writes the cache, so every shift in this class is
        /// currently zero. The property has no setter.
        /// </summary>
        public double ContrastShift
        {
            get
            {
                if(!_contrastShift.HasValue)
                    _contrastShift = 0.0;
                return _contrastShift.Value;
            }
        }
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// Static Factory
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

        public static GridScheme CreateDefaultLight()
        {
            // A Transparent type hint makes header backgrounds derive from the background color.
            // DarkCyan replaces the field default accent.
            var factory = new SchemaFactory()
            {
                DarkMode = false,
                ColorBack = Colors.White,
                ColorFore = Colors.Black,
                ColorAccent = Colors.DarkCyan,
                ColorTypeHint = Colors.Transparent,
            };
            return factory.CreateScheme();
        }
        /// <summary>
        /// Uses the same accent and hint as the light preset, with background and foreground
        /// swapped and dark mode on, so CreateScheme takes its dark branches.
        /// </summary>
        public static GridScheme CreateDefaultDark()
        {
            var factory = new SchemaFactory()
            {
                DarkMode = true,
                ColorBack = Colors.Black,
                ColorFore = Colors.White,
                ColorAccent = Colors.DarkCyan,
                ColorTypeHint = Colors.Transparent,
            };
            return factory.CreateScheme();
        }
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// Public Functions
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

        public GridScheme CreateScheme()
        {
            var returnValue = new GridScheme()
            {
                GridCell = CreateGridCellDefault(),
                HeaderCell = CreateHeaderCellDefault(),

                AlternateRowColors = CreateBackgroundColors()
            };

            // Dark mode adds the shift to the third SetSL argument and light mode subtracts it, so
            // a positive shift pulls both modes toward the middle. With shift 0.0, the dark hover
            // fill gets 0.3 and the light one gets 0.9.
            var shift = ContrastShift;
            
            if(_darkMode)
            {
                returnValue.GridLineColor = RWF.ColorHelper.DarkenColor(_colorFore, 0.4);
                returnValue.SelectionLineColor = RWF.ColorHelper.LightenColor(_colorAccent, 0.1);
                // In dark mode the selected hover fill (0.4) sits above the plain hover fill
                // (0.3), and the mouse-hover blend (0.2) sits below both.
                returnValue.ActiveRegionHoverFillColor = RWF.ColorHelper.SetSL(_colorAccent, 1.0, 0.3 + shift);
                returnValue.ActiveRegionHoverFillColorSelected = RWF.ColorHelper.SetSL(_colorAccent, 1.0, 0.4 + shift);
                returnValue.MouseHoverBlendColor = RWF.ColorHelper.SetSL(_colorAccent, 1.0, 0.2 + shift);
                // The frozen blend is the raw accent in both modes.
                returnValue.FrozenBlendColor = _colorAccent;
            }
            else
            {
                returnValue.GridLineColor = RWF.ColorHelper.LightenColor(_colorFore, 0.7);
                returnValue.SelectionLineColor = RWF.ColorHelper.LightenColor(_colorAccent, 0.1);
                // Light mode reverses that order: plain hover 0.9, selected hover 0.8, and
                // mouse-hover blend 0.9. The plain hover fill and the blend therefore come out the
                // same.
                returnValue.ActiveRegionHoverFillColor = RWF.ColorHelper.SetSL(_colorAccent, 1.0, 0.9 - shift);
                returnValue.ActiveRegionHoverFillColorSelected = RWF.ColorHelper.SetSL(_colorAccent, 1.0, 0.8 - shift);
                returnValue.MouseHoverBlendColor = RWF.ColorHelper.SetSL(_colorAccent, 1.0, 0.9 - shift);
                returnValue.FrozenBlendColor = _colorAccent;
            }
            return returnValue;
        }
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// Helpers
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        private CellScheme CreateGridCellDefault()
        {
            // Dark body cells derive both font and background from the base colors through
            // DarkenColor and LightenColor. Light body cells use the base foreground and
            // background unchanged.
            var shift = ContrastShift;

            if (_darkMode)
            {
                return new CellScheme()
                {
                    FontColor = RWF.ColorHelper.DarkenColor(_colorFore, 0.95),
                    BackgroundColor = RWF.ColorHelper.LightenColor(_colorBack, 0.07),
                    BackgroundColorSelected = RWF.ColorHelper.SetSL(_colorAccent, 0.5, 0.15 + shift),
                    BackgroundColorCurrent  = RWF.ColorHelper.SetSL(_colorAccent, 0.5, 0.10 + shift),
                };
            }
            return new CellScheme()
            {
                FontColor = _colorFore,
                BackgroundColor = _colorBack,
                BackgroundColorSelected = RWF.ColorHelper.SetSL(_colorAccent, 0.5, 0.85 - shift),
                BackgroundColorCurrent  = RWF.ColorHelper.SetSL(_colorAccent, 0.5, 0.95 - shift),
            };
        }
        private CellScheme CreateHeaderCellDefault()
        {
            var shift = ContrastShift;
            // Only the exact Colors.Transparent value selects the background-derived header color.
            // Any other hint, even another fully transparent color, goes through SetSL with the
            // hint.
            if (_darkMode)
            {
                return new CellScheme()
                {
                    FontColor = _colorFore,
                    BackgroundColor = _colorTypeHint == Colors.Transparent
                                            ? RWF.ColorHelper.LightenColor(_colorBack, 0.2)
                                            : RWF.ColorHelper.SetSL(_colorTypeHint, 0.7, 0.10 + shift),
                    BackgroundColorSelected = RWF.ColorHelper.SetSL(_colorAccent, 0.5, 0.10 + shift),
                    BackgroundColorCurrent =  RWF.ColorHelper.SetSL(_colorAccent, 0.5, 0.05 + shift),
                };
            }
            else
            {
                return new CellScheme()
                {
                    FontColor = _colorFore,
                    BackgroundColor = _colorTypeHint == Colors.Transparent
                                            ? RWF.ColorHelper.DarkenColor(_colorBack, 0.9)
                                            : RWF.ColorHelper.SetSL(_colorTypeHint, 0.5, 0.9 - shift),
                    BackgroundColorSelected = RWF.ColorHelper.SetSL(_colorAccent, 0.5, 0.8 - shift),
                    BackgroundColorCurrent = RWF.ColorHelper.SetSL(_colorAccent, 0.5, 0.9 - shift),
                };
            }
        }
        /// <summary>
        /// Returns exactly two colors, which GetAlternateBackground picks by row % 2: row 0 gets
        /// the first, row 1 the second, and row 2 the first again. In light mode the first entry is
        /// the background itself.
        /// </summary>
        private Color[] CreateBackgroundColors()
        {
            if (_darkMode)
            {
                return new Color[]
                {
                    RWF.ColorHelper.LightenColor(_colorBack,0.03),
                    RWF.ColorHelper.LightenColor(_colorBack,0.07),
                };
            }
            return new Color[]
            {
                _colorBack,
                RWF.ColorHelper.DarkenColor(_colorBack,0.97)
            };
        }
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// Private Storage
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        private Color _colorBack = Colors.White;
        private Color _colorFore = Colors.Black;
        /// <summary>
        /// This default accent applies only when a caller does not set ColorAccent; both static
        /// presets override it.
        /// </summary>
        private Color _colorAccent = Colors.CornflowerBlue;
        private Color _colorTypeHint = Colors.Transparent;

        private bool _darkMode;
        /// <summary>
        /// Null means the shift has not been computed yet; see ContrastShift.
        /// </summary>
        private double? _contrastShift = null;
    }
}
