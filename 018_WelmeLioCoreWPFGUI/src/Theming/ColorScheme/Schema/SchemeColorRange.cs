/*
 * Turns one hue into five shades by converting HSL values to WPF colours with
 * TransformColor.HSLtoColor. Dark, Center and Light use full saturation at luminance 0.25, 0.5 and
 * 0.75, and DarkDark and LightLight use half saturation at 0.25 and 0.75. All five are computed in
 * the constructor, and nothing writes them afterwards.
 */
using System.Windows.Media;
using WelmeLio.Core.WPFGUI.Theming.ColorScheme.Macro;
using WelmeLio.Core.WPFGUI.Theming.ColorScheme.Model;

namespace WelmeLio.Core.WPFGUI.Theming.ColorScheme.Schema
{
    internal class SchemeColorRange
    {
        private Color _colorLightLight;
        private Color _colorLight;
        private Color _colorCenter;
        private Color _colorDark;
        private Color _colorDarkDark;
        
        internal SchemeColorRange(double dblHue, float fltSpread)
        {
            UpdateColors(dblHue, fltSpread);
        }

        public Color LightLight { get { return _colorLightLight; } }
        public Color Light { get { return _colorLight; } }
        public Color Center { get { return _colorCenter; } }
        public Color Dark { get { return _colorDark; } }        
        public Color DarkDark { get { return _colorDarkDark; } }

        private void UpdateColors(double dblHue, float fltSpread)
        {
            // One mutable HSL value is reused, so each Saturation and Luminance assignment must
            // come before the conversion it feeds.
            var hslColor = new HSL(dblHue, 1d, 0.5d);
            _colorCenter = TransformColor.HSLtoColor(hslColor, 255);
            hslColor.Saturation = 1d;
            hslColor.Luminance = 0.25d;
            _colorDark    = TransformColor.HSLtoColor(hslColor, 255);
            hslColor.Luminance = 0.75d;
            _colorLight = TransformColor.HSLtoColor(hslColor, 255);

            // Saturation drops to 0.5 here and stays there for both remaining shades.
            hslColor.Saturation = 0.5d;
            hslColor.Luminance = 0.25d;
            _colorDarkDark = TransformColor.HSLtoColor(hslColor, 255);
            hslColor.Luminance = 0.75d;
            _colorLightLight = TransformColor.HSLtoColor(hslColor, 255);            
        }
    }
}
