/*
 * Groups the colors used to draw a cell: one font color and three background colors, for a plain
 * cell, a selected cell and the current cell. Each color is a value field with a plain get and
 * set, so a scheme is built by setting its properties one at a time.
 */
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.ColorScheme
{
    /// <summary>
    /// Colors used on Cells
    /// </summary>
    public class CellScheme
    {
        Color _fontColor;
        Color _backgroundColor;
        Color _backgroundColorSelected;
        Color _backgroundColorCurrent;

        public CellScheme()
        {
        }

        /// <summary>
        /// Copies all four colors from schemeCopy, which must not be null because its fields are
        /// read directly.
        /// </summary>
        public CellScheme(CellScheme schemeCopy)
        {
            _fontColor = schemeCopy._fontColor;
            _backgroundColor = schemeCopy._backgroundColor;
            _backgroundColorSelected = schemeCopy._backgroundColorSelected;
            _backgroundColorCurrent = schemeCopy._backgroundColorCurrent;
        }


        public Color FontColor
        {
            get => _fontColor;
            set => _fontColor = value;
        }

        public Color BackgroundColor
        {
            get => _backgroundColor;
            set => _backgroundColor = value;
        }

        public Color BackgroundColorSelected
        {
            get => _backgroundColorSelected;
            set => _backgroundColorSelected = value;
        }

        public Color BackgroundColorCurrent
        {
            get => _backgroundColorCurrent;
            set => _backgroundColorCurrent = value;
        }
    }

}
