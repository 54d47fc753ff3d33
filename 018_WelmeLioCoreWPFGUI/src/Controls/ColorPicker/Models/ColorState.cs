/*
 * Holds the picker's colour as four doubles written together through SetARGB and read through
 * get-only properties; the default value is all zero.
 */
namespace WelmeLio.Core.WPFGUI.Controls.ColorPicker.Models
{
    /// <summary>
    /// The picker's colour as alpha and RGB channels, each 0..1.
    /// </summary>
    public struct ColorState
    {
        private double _a;
        private double _rgbR;
        private double _rgbG;
        private double _rgbB;

        public double A => _a;
        public double RGB_R => _rgbR;
        public double RGB_G => _rgbG;
        public double RGB_B => _rgbB;

        /// <summary>
        /// Stores the values as given, with no clamping to 0..1.
        /// </summary>
        public void SetARGB(double a, double r, double g, double b)
        {
            _a = a;
            _rgbR = r;
            _rgbG = g;
            _rgbB = b;
        }
    }
}
