/*
 * Holds one colour theme's accent for listing. The constructor copies the accent name and colour
 * from a ColorTheme and converts that colour to HSB once, so each property just returns a stored
 * value.
 */
using System.Windows.Media;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Macro;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Model;
using WelmeLio.Core.WPFGUI.Theming.ColorThemes;

namespace WelmeLio.Core.WPFGUI.Theming.Applicator.Model {
  public class ThemeItem {

    private readonly string _accentName;
    private readonly Color _accentColor;
    private readonly HSB _accentHSB;

    private bool _hasLight;
    private bool _hasDark;

    public ThemeItem(ColorTheme colorTheme) {
      _accentName = colorTheme.AccentName;
      _accentColor = colorTheme.AccentColor;
      // The conversion runs once here, so reading AccentHSB costs nothing later.
      _accentHSB = TransformColor.ColorToHSB(_accentColor);
    }

    public string AccentName => _accentName;
    public Color AccentColor => _accentColor;
    public bool HasLight => _hasLight;
    public bool HasDark => _hasDark;
    public HSB AccentHSB => _accentHSB; 
  }
}
