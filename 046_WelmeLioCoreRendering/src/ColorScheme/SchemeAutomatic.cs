/*
 * Derives four related color ranges from one hue: the hue itself, a neighbour 45 degrees on, its
 * opposite 180 degrees away, and that opposite's 45-degree neighbour. All four are built once in
 * the constructor and exposed only through read-only getters, so a different hue needs a new
 * instance.
 */
using WelmeLio.Core.Rendering.ColorWheel;

namespace WelmeLio.Core.Rendering.ColorScheme
{
    internal class SchemeAutomatic
    {
        private SchemeColorRange m_scrPrimary;
        private SchemeColorRange m_scrSecondary;
        private SchemeColorRange m_scrComplementary;
        private SchemeColorRange m_scrAlternative;

        internal SchemeAutomatic(double dblHue)
        {
            // Initialize our internal representations.
            UpdateColors(dblHue);
        }

        public SchemeColorRange Primary
        {
            get { return m_scrPrimary; }
        }

        public SchemeColorRange Secondary
        {
            get { return m_scrSecondary; }
        }

        public SchemeColorRange Complementary
        {
            get { return m_scrComplementary; }
        }

        public SchemeColorRange Alternative
        {
            get { return m_scrAlternative; }
        }

        private void UpdateColors(double dblHue)
        {
            const float fltSpread = 0.5f;

            m_scrPrimary = new SchemeColorRange(dblHue, fltSpread);
            m_scrSecondary = new SchemeColorRange((dblHue + 45.0) % 360.0, fltSpread);
            m_scrComplementary = new SchemeColorRange((dblHue + 180.0) % 360.0, fltSpread);
            // Example: hue 300 gives 345, 120 and 165 for the other three; the modulo keeps each
            // sum below 360.
            m_scrAlternative = new SchemeColorRange((dblHue + 180.0 + 45.0) % 360.0, fltSpread);
        }
    }
}
