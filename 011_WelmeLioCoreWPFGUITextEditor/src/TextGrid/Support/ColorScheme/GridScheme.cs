/*
 * Holds a grid color scheme: two CellScheme sets for body and header cells, single colors for grid
 * lines, the selection line, hover fills and blending, and an optional array of row background
 * colors chosen by row index. It is a plain state holder with no validation, and every setter
 * stores what it is given. SchemaFactory fills one from a few base colors, and
 * SchemaHelper.GetAlternateBackground reads the row array. The copy constructor builds a second
 * instance whose row color array is its own.
 */
using System.Media;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.ColorScheme
{
    public class GridScheme
    {
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// Constructors
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        public GridScheme()
        {

        }
        /// <summary>
        /// Copies each cell scheme through CellScheme's own copy constructor. Color is a value
        /// type, so each plain color assignment is a separate copy.
        /// </summary>
        public GridScheme(GridScheme schemeCopy)
        {
            _schemeGridCell = new CellScheme(schemeCopy._schemeGridCell);
            _schemeHeaderCell = new CellScheme(schemeCopy._schemeHeaderCell);

            _gridLineColor = schemeCopy._gridLineColor;
            _selectionLineColor = schemeCopy._selectionLineColor;

            _activeRegionHoverFillColor = schemeCopy._activeRegionHoverFillColor;
            _activeRegionHoverFillColorSelected = schemeCopy._activeRegionHoverFillColorSelected;

            _mouseHoverBlendColor = schemeCopy._mouseHoverBlendColor;
            _frozenBlendColor =     schemeCopy._frozenBlendColor;

            // A null source array and an empty one both give null here, so a copy never holds an
            // empty array. GetAlternateBackground treats the two cases the same way.
            if (schemeCopy._alternateRowColors != null && schemeCopy._alternateRowColors.Length > 0)
            {
                // A new array is allocated so that later element changes on either scheme do not
                // reach the other.
                _alternateRowColors = new Color[schemeCopy._alternateRowColors.Length];
                for (var i = 0; i < _alternateRowColors.Length; i++)
                    _alternateRowColors[i] = schemeCopy._alternateRowColors[i];
            }
            else
                _alternateRowColors = null;
        }
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// Public Props
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        public bool DarkMode
        {
            get
            {
                return _darkMode;
            }
            set
            {
                _darkMode = value;
            }
        }
        public CellScheme GridCell
        {
            get
            {
                return _schemeGridCell;
            }
            set
            {
                _schemeGridCell = value;
            }
        }
        public CellScheme HeaderCell
        {
            get
            {
                return _schemeHeaderCell;
            }
            set
            {
                _schemeHeaderCell = value;
            }
        }
        public Color GridLineColor { get => _gridLineColor; set => _gridLineColor = value; }
        public Color SelectionLineColor { get => _selectionLineColor; set => _selectionLineColor = value; }
        public Color ActiveRegionHoverFillColor
        {
            get => _activeRegionHoverFillColor;
            set
            {
                _activeRegionHoverFillColor = value;
            }
        }
        public Color ActiveRegionHoverFillColorSelected
        {
            get => _activeRegionHoverFillColorSelected;
            set
            {
                _activeRegionHoverFillColorSelected = value;
            }
        }
        public Color MouseHoverBlendColor
        {
            get => _mouseHoverBlendColor;
            set
            {
                _mouseHoverBlendColor = value;
            }
        }
        public Color FrozenBlendColor
        {
            get => _frozenBlendColor;
            set
            {
                _frozenBlendColor = value;
            }
        }
        /// <summary>
        /// The setter stores the caller's array reference, so later edits to that array show
        /// through this scheme. A null or empty array turns striping off in GetAlternateBackground.
        /// </summary>
        public Color[] AlternateRowColors
        {
            get => _alternateRowColors;
            set
            {
                _alternateRowColors = value;
            }
        }
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// Private Props
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

        private bool _darkMode;
        private CellScheme _schemeGridCell;
        private CellScheme _schemeHeaderCell;
        private Color _gridLineColor;
        private Color _selectionLineColor;
        private Color _activeRegionHoverFillColor;
        private Color _activeRegionHoverFillColorSelected;

        private Color _mouseHoverBlendColor;
        private Color _frozenBlendColor;
        private Color[] _alternateRowColors;
    }
}
