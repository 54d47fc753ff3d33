using System.Windows.Media;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Model;

namespace WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Macro
{
    /// <summary>
    /// Converts WPF colors to and from the color models.
    /// </summary>
    public static class TransformColor
    {
        /// <summary>
        /// WPF Color to HSL; alpha is dropped.
        /// </summary>
        public static HSL ColorToHSL(this Color color)
        {
            return TransformModel.RGBtoHSL(color.R, color.G, color.B);
        }

        /// <summary>
        /// WPF Color to HSB; alpha is dropped.
        /// </summary>
        public static HSB ColorToHSB(this Color color)
        {
            return TransformModel.RGBtoHSB(color.R, color.G, color.B);
        }

        /// <summary>
        /// "#AARRGGBB", "#RRGGBB" or "#RGB" to a WPF Color.
        /// </summary>
        public static Color HexToColor(string hex)
        {
            return (Color)ColorConverter.ConvertFromString(hex);
        }

        /// <summary>
        /// HSL to WPF Color with the given alpha.
        /// </summary>
        public static Color HSLtoColor(this HSL hsl, byte alpha)
        {
            RGB rgb = TransformModel.HSLtoRGB(hsl);
            return Color.FromArgb(alpha, rgb.Red, rgb.Green, rgb.Blue);
        }
    }
}
