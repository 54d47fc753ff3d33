/*
 * Builds four SchemeColorRange shade sets from one base hue, at fixed offsets of 0, 45, 180 and
 * 225 degrees, each with a spread of 0.5. The constructor computes them once, and the properties
 * only return them.
 */
namespace WelmeLio.Core.WPFGUI.Theming.ColorScheme.Schema
{
    internal class SchemeAutomatic
    {
        private SchemeColorRange _scrPrimary;
        private SchemeColorRange _scrSecondary;
        private SchemeColorRange _scrComplementary;
        private SchemeColorRange _scrAlternative;

        internal SchemeAutomatic(double dblHue)
        {
            UpdateColors(dblHue);
        }

        public SchemeColorRange Primary { get { return _scrPrimary; } }
        public SchemeColorRange Secondary { get { return _scrSecondary; } }
        public SchemeColorRange Complementary { get { return _scrComplementary; } }
        public SchemeColorRange Alternative { get { return _scrAlternative; } }

        private void UpdateColors(double dblHue)
        {
            _scrPrimary = new SchemeColorRange(dblHue, 0.5f);
            // The modulo keeps shifted hues below 360. For example, a base of 200 gives 245, 20
            // and 65 for the secondary, complementary and alternative ranges.
            _scrSecondary = new SchemeColorRange((dblHue + 45) % 360d, 0.5f);
            _scrComplementary = new SchemeColorRange((dblHue + 180) % 360d, 0.5f);
            _scrAlternative = new SchemeColorRange((dblHue + 180 + 45) % 360d, 0.5f);
        }
    }
}
