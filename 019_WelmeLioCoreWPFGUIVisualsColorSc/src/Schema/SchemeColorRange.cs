/*
 * Turns one hue into five opaque colors that share it and differ only in saturation and luminance:
 * a center at full saturation and half luminance, dark and light at full saturation with luminance
 * 0.25 and 0.75, and an outer pair at saturation 0.5 with those same two luminances. The
 * constructor computes all five once, and the properties only return the stored results, so an
 * instance never changes after it is built.
 */
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Schema
{
    internal class SchemeColorRange
    {
        #region Properties

        /// <summary>
        /// Retrun Light Light
        /// </summary>
        public Color LightLight
        {
            get { return _colorLightLight; }
        }
        /// <summary>
        /// Return Light
        /// </summary>
        public Color Light
        {
            get { return _colorLight; }
        }
        /// <summary>
        /// Return Center
        /// </summary>
        public Color Center
        {
            get { return _colorCenter; }
        }
        /// <summary>
        /// Return Dark
        /// </summary>
        public Color Dark
        {
            get { return _colorDark; }
        }
        /// <summary>
        /// Return Dark Dark
        /// </summary>
        public Color DarkDark
        {
            get { return _colorDarkDark; }
        }

        #endregion
        #region Constrcutor

        /// <summary>
        /// Generate Automatic Color Scheme
        /// </summary>
        /// <param name="dblHue">Completly saturated and 50% luminance color Hue</param>
        internal SchemeColorRange(double dblHue, float fltSpread)
        {
            UpdateColors(dblHue, fltSpread);
        }

        #endregion
        #region Methods

        private void UpdateColors(double dblHue, float fltSpread)
        {
            // CenterHSL is one struct reused for every shade, and each step sets both saturation
            // and luminance before converting, so no value carries over from an earlier step.
            Model.HSL  CenterHSL = new Model.HSL(dblHue, 1.0, 0.5);
            // The 255 passed with each conversion is the alpha channel, so every shade is fully
            // opaque.
            _colorCenter = Macro.TransformColor.HSLtoColor(CenterHSL, 255);

            //Change Sat and Luminance
            CenterHSL.Saturation = 1.0;
            CenterHSL.Luminance = 0.25;
            _colorDark = Macro.TransformColor.HSLtoColor(CenterHSL, 255);

            CenterHSL.Saturation = 1.0;
            CenterHSL.Luminance = 0.75;
            _colorLight = Macro.TransformColor.HSLtoColor(CenterHSL, 255);

            //Change Sat and Luminance
            CenterHSL.Saturation = 0.50;
            // Halving the saturation while keeping the 0.25 and 0.75 luminances makes DarkDark and
            // LightLight grayer versions of Dark and Light, not darker or lighter ones.
            CenterHSL.Luminance = 0.25;
            _colorDarkDark = Macro.TransformColor.HSLtoColor(CenterHSL, 255);

            CenterHSL.Saturation = 0.50;
            CenterHSL.Luminance = 0.75;
            _colorLightLight = Macro.TransformColor.HSLtoColor(CenterHSL, 255);
        }

        #endregion

        #region Member Variables
        private Color      _colorLightLight;
        private Color      _colorLight;
        private Color      _colorCenter;
        private Color      _colorDark;
        private Color      _colorDarkDark;
        #endregion
    }
}
