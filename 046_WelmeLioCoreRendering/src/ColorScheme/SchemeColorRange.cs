/*
 * Turns one hue into five System.Drawing colors by converting a single HSL value at different
 * saturation and luminance settings. The struct is changed in place step by step, so each
 * conversion sees whatever earlier steps left set; all five colors are fixed once the constructor
 * has run.
 */
using System.Drawing;
using WelmeLio.Core.Rendering.ColorWheel;

namespace WelmeLio.Core.Rendering.ColorScheme
{
    internal class SchemeColorRange
    {
        private Color m_colLightLight;
        private Color m_colLight;
        private Color m_colCenter;
        private Color m_colDark;
        private Color m_colDarkDark;

        internal SchemeColorRange(double dblHue, float fltSpread)
        {
            // Initialize our internal representations.
            UpdateColors(dblHue, fltSpread);
        }

        public Color LightLight
        {
            get { return m_colLightLight; }
        }

        public Color Light
        {
            get { return m_colLight; }
        }

        public Color Center
        {
            get { return m_colCenter; }
        }

        public Color Dark
        {
            get { return m_colDark; }
        }

        public Color DarkDark
        {
            get { return m_colDarkDark; }
        }

        private void UpdateColors(double dblHue, float fltSpread)
        {
            // HSL clamps a hue outside 0 to 360, so the center is the fully saturated hue at mid
            // luminance.
            HSL hslColor = new HSL(dblHue, 1.0, 0.5);

            // Calculate default value (which will be used to store full spectrum values).
            m_colCenter = Transform.HSLtoColor(hslColor);

            // Calculate dark value.
            hslColor.Saturation = 1.0;
            hslColor.Luminance = 0.25;
            m_colDark = Transform.HSLtoColor(hslColor);

            // Calculate light value.
            hslColor.Luminance = 0.75;
            m_colLight = Transform.HSLtoColor(hslColor);

            // Calculate dark value.
            hslColor.Saturation = 0.5;
            // Unlike Dark and Light, these two keep the same luminances but use half saturation,
            // so they come out greyer rather than darker or lighter.
            hslColor.Luminance = 0.25;
            m_colDarkDark = Transform.HSLtoColor(hslColor);

            // Calculate light value.
            hslColor.Luminance = 0.75;
            m_colLightLight = Transform.HSLtoColor(hslColor);
        }
    }
}
