using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.Theming.Applicator {

  /// <summary>
  /// Holds the VALMEMEX colour keys for one accent colour and one mode.
  /// </summary>
  internal class VALMEMEXThemeGenerator {

    public Dictionary<string, Color> Values => _values;

    public void FillColorSchemeValues(Color accentColor, bool darkMode) {
      // Clearing first keeps keys unique on every refill, so the Add calls below never throw.
      _values.Clear();
      var background = darkMode
        ? Color.FromRgb( 9,   9,   9)  // #FF090909
        : Colors.White;                // #FFFFFFFF
      var foreground = darkMode
        ? Color.FromRgb(217, 217, 217) // #FFD9D9D9
        : Colors.Black;                // #FF000000
      var accentBase = accentColor;

      _values.Add("VALMEMEX.Theme.Colors.Background", background);
      _values.Add("VALMEMEX.Theme.Colors.Foreground", foreground);
      _values.Add("VALMEMEX.Theme.Colors.AccentBase", accentBase);

      double percentage;
      double range;

      // accent colors shades - increment less in dark mode
      for (var i = 1; i <= 10; i++) {
        // Shades blend the background over the accent at i/12.5 in dark mode (up to 0.8) and at
        // i/10.5 in light mode (up to about 0.95), so some accent always remains. Example: light
        // mode with i=1 gives the background an alpha of 24.
        percentage = darkMode
          ? i / 12.5
          : i / 10.5;
        _values.Add($"VALMEMEX.Theme.Colors.Accent.S{i:00}", AddColor(accentBase, background, percentage));
      }

      // accent colors tints - smaller change in dark mode
      for (var i = 1; i <= 10; i++) {
        // Tints keep the accent RGB and lower only the alpha, truncated to a byte: i=10 gives 12
        // in light mode and 64 in dark mode.
        range = darkMode
          ? 255d - (200 * (i / 10.5))
          : 255d - (255d * (i / 10.5));
        _values.Add($"VALMEMEX.Theme.Colors.Accent.T{i:00}", Color.FromArgb((byte)range, accentBase.R, accentBase.G, accentBase.B));
      }

      // gray shades - use diffent range for dark mode, and don't allow more than 255
      for (var i = 1; i <= 10; i++) {
        // Light grays rise from 24 to 242. Dark mode scales by 0.8 and inverts, so its grays fall
        // from 235 to 60.
        percentage = i / 10.5;
        if (darkMode) percentage *= 0.8;
        _values.Add($"VALMEMEX.Theme.Colors.Gray.S{i:00}", GetShadedGray(percentage, darkMode));
      }

      // background tints
      for (var i = 1; i <= 10; i++) {
        // Uses the foreground RGB, with alpha falling from 230 at i=1 to 12 at i=10.
        range = 255 - (255d * (i / 10.5));
        _values.Add($"VALMEMEX.Theme.Colors.Gray.T{i:00}", Color.FromArgb((byte)range, foreground.R, foreground.G, foreground.B));
      }

      for (var i = 1; i <= 10; i++) {
        range = 255 - (255d * (i / 10.5));
        _values.Add($"VALMEMEX.Theme.Colors.Light.T{i:00}", Color.FromArgb((byte)range, background.R, background.G, background.B));
      }
    }

    public string CreateResources() {
      var resourceString = new StringBuilder();

      // Zero-padded indices (S01..S10) keep the sorted output in numeric order.
      foreach (var item in _values.OrderBy(item => item.Key)) {
        resourceString.Append("<Color x:Key=\"");
        resourceString.Append(item.Key);
        resourceString.Append("\">");
        // The invariant culture keeps the #AARRGGBB text independent of the current culture.
        resourceString.Append(item.Value.ToString(CultureInfo.InvariantCulture));
        resourceString.AppendLine("</Color>");
      }

      return resourceString.ToString();
    }

    private static Color GetShadedGray(double percentage, bool inverse = false) {
      if (inverse) percentage = 1 - percentage;
      var rgb = (byte)(percentage * 0xFF);
      return Color.FromRgb(rgb, rgb, rgb);
    }    

    private readonly Dictionary<string, Color> _values = new Dictionary<string, Color>();
    /// <summary>
    /// Adds a color. In case a factor is set, added color's alpha is overwritten with the new value (0.0 to 1.0, transparent to fully visible).
    /// </summary>
    /// <param name="baseColor">The target color to add the value to.</param>
    /// <param name="colorToAdd">The color which is added to the target color</param>
    /// <param name="factor">If set, the alpha-channel of the added color will be overwritten with the new value</param>
    /// <returns>Opaque color representing the addition of the color to the base color</returns>
    private static Color AddColor(Color baseColor, Color colorToAdd, double? factor) {
      var newAlphaBase = baseColor.A;
      // The factor is truncated to a byte, so 0.0952 becomes alpha 24.
      var newAlphaAdded = (byte)(factor != null ? factor * 0xFF ?? 0 : colorToAdd.A);
      var newAlpha = CompositeAlpha(newAlphaBase, newAlphaAdded);

      var r = CompositeColorComponent(baseColor.R, newAlphaBase, colorToAdd.R, newAlphaAdded, newAlpha);
      var g = CompositeColorComponent(baseColor.G, newAlphaBase, colorToAdd.G, newAlphaAdded, newAlpha);
      var b = CompositeColorComponent(baseColor.B, newAlphaBase, colorToAdd.B, newAlphaAdded, newAlpha);
      // The composite alpha only weights the channels; the result is always opaque. Example: an
      // opaque black accent with white at alpha 24 gives 24,24,24.
      return Color.FromArgb(0xFF, r, g, b);
    }

    private static byte CompositeColorComponent(byte c1, byte a1, byte c2, byte a2, byte a) { // c1 and c2 are color components of colors c1 and c2 with alpha a1 and a2 and will be composited to a color component of color c with alpha a
      // Two zero alphas give a == 0, and the guard avoids dividing by zero. Integer division
      // truncates.
      return a == 0 ? (byte)0 : Convert.ToByte(((255 * c2 * a2) + ((c1 * a1) * (255 - a2))) / a / 255);
    }
    private static byte CompositeAlpha(byte a1, byte a2) {
      // Over-alpha is 255 minus the product of the two transparencies, so an opaque base always
      // yields 255.
      return Convert.ToByte(255 - ((255 - a2) * (255 - a1) / 255));
    }
  }
}
