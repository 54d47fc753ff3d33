/*
 * Extension method that picks a row's background from a GridScheme's row colors, and falls back to
 * the given color when no row colors apply.
 */
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.ColorScheme.Macro
{
    public static class SchemaHelper
    {
        public static Color GetAlternateBackground(this GridScheme gridScheme, Color backColor, int row)
        { 
            if (gridScheme.AlternateRowColors == null)
                return backColor;
            if (gridScheme.AlternateRowColors.Length == 0)
                return backColor;
            // This guard keeps % from producing a negative index for negative rows. For example,
            // row 5 with two colors gives index 1.
            if (row < 0)
                return backColor;
            var index = row % gridScheme.AlternateRowColors.Length;
            return gridScheme.AlternateRowColors[index];
        }
    }
}
