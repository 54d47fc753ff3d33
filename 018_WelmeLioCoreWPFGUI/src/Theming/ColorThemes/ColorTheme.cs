/*
 * Pairs an accent name with its WPF colour. Both are fixed at construction, and only code in the
 * same assembly can create one.
 */
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.Theming.ColorThemes
{
    public class ColorTheme
    {
        private readonly string _accentName;
        private readonly Color _accentColor;

        internal ColorTheme(string accentName, Color accentColor)
        {
            _accentName = accentName;
            _accentColor = accentColor;        
        }

        public string AccentName { get { return _accentName; } }
        public Color AccentColor { get { return _accentColor; } }
    }
}
