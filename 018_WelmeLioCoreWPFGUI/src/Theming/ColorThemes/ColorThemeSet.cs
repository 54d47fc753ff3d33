/*
 * Keeps a fixed list of named accent colours, parsed from hex strings by
 * TransformColor.HexToColor, and sorts it once in the static constructor with ColorHueComparer.
 * ThemeColors hands out that sorted array, and FromName searches it, so both see the sorted order.
 * The comparer converts both colours to HSL on every comparison and orders them by hue, then
 * saturation, then luminance.
 */
using System;
using System.Linq;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Macro;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Model;

namespace WelmeLio.Core.WPFGUI.Theming.ColorThemes
{
    public static class ColorThemeSet
    {
        /// <summary>
        /// The order written here is not the order callers see, because the static constructor
        /// re-sorts the array in place before any member is used.
        /// </summary>
        private static readonly ColorTheme[] _colors = new[]
        {
            new ColorTheme("Amber", TransformColor.HexToColor("#FFF0A30A")),
            new ColorTheme("Blue", TransformColor.HexToColor("#FF0078D7")),
            new ColorTheme("Brown", TransformColor.HexToColor("#FF825A2C")),
            new ColorTheme("Cobalt", TransformColor.HexToColor("#FF0050EF")),
            new ColorTheme("Crimson", TransformColor.HexToColor("#FFA20025")),
            new ColorTheme("Cyan", TransformColor.HexToColor("#FF1BA1E2")),
            new ColorTheme("Emerald", TransformColor.HexToColor("#FF008A00")),
            new ColorTheme("Green", TransformColor.HexToColor("#FF60A917")),
            new ColorTheme("Indigo", TransformColor.HexToColor("#FF6A00FF")),
            new ColorTheme("Lime", TransformColor.HexToColor("#FFA4C400")),
            new ColorTheme("Magenta", TransformColor.HexToColor("#FFD80073")),
            new ColorTheme("Mauve", TransformColor.HexToColor("#FF76608A")),
            new ColorTheme("Olive", TransformColor.HexToColor("#FF6D8764")),
            new ColorTheme("Orange", TransformColor.HexToColor("#FFFA6800")),
            new ColorTheme("Pink", TransformColor.HexToColor("#FFF472D0")),
            new ColorTheme("Purple", TransformColor.HexToColor("#FF6459DF")),
            new ColorTheme("Red", TransformColor.HexToColor("#FFE51400")),
            new ColorTheme("Sienna", TransformColor.HexToColor("#FFA0522D")),
            new ColorTheme("Steel", TransformColor.HexToColor("#FF647687")),
            new ColorTheme("Taupe", TransformColor.HexToColor("#FF87794E")),
            new ColorTheme("Teal", TransformColor.HexToColor("#FF00ABA9")),
            new ColorTheme("Violet", TransformColor.HexToColor("#FFAA00FF")),
            new ColorTheme("Yellow", TransformColor.HexToColor("#FFFEDE06")),
        };

        static ColorThemeSet()
        {
            // -- Sort by - Hue -> Saturation -> Luminance
            Array.Sort(_colors, new ColorHueComparer());
        }

        public static ColorTheme[] ThemeColors
        {
            // Returns the shared array itself, so reordering its elements changes what every later
            // caller and FromName see.
            get { return _colors; }
        }

        public static ColorTheme FromName(string colorName)
        {
            // Matches names ordinally and case-insensitively, so "teal" finds Teal, while a null
            // or unknown name matches nothing.
            var theme = ThemeColors.FirstOrDefault(themeColor => String.Equals(themeColor.AccentName, colorName, StringComparison.OrdinalIgnoreCase));
            if (theme == null)
            {
                // An unknown name falls back to the first entry, which is whichever colour sorts
                // lowest by hue, not the first one listed above.
                theme = ThemeColors[0];
            }
            return theme;
        }

        /// <summary>
        /// Compare by Hue, Saturation, Luminance
        /// </summary>
        public class ColorHueComparer : System.Collections.Generic.IComparer<ColorTheme>
        {
            public int Compare(ColorTheme x, ColorTheme y)
            {
                int result;
                var xHSL = TransformColor.ColorToHSL(x.AccentColor);
                var yHSL = TransformColor.ColorToHSL(y.AccentColor);

                // Each difference is reduced to its sign rather than cast to int, so a hue gap of
                // 0.3 still orders the two colours. For example, x at hue 5 against y at hue 40
                // gives Diff(-35) = -1, which puts x first. Only an exact hue tie falls through to
                // saturation.
                result = Diff(xHSL.Hue - yHSL.Hue);
                if (result == 0) { result = Diff(xHSL.Saturation - yHSL.Saturation); }
                if (result == 0) { result = Diff(xHSL.Luminance - yHSL.Luminance); }
                return result;
            }

            private int Diff(double dblValue)
            {
                if (dblValue < 0) { return -1; }
                if (dblValue > 0) { return 1; }
                return 0;                
            }
        }
    }
    
}
