/*
 * Switches a WPF application to another accent colour and light/dark mode by rewriting the Source
 * URIs of its merged resource dictionaries. ApplyTheme hands the resources to
 * ReplaceThemeDictionary, which walks the merged dictionaries and uses MakeNewName to build each
 * new URI. GetThemeColors fills a caller's dictionary with the colours VALMEMEXThemeGenerator
 * computes from an accent colour.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using WelmeLio.Core.WPFGUI.Theming.Applicator.Model;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Macro;
using WelmeLio.Core.WPFGUI.Theming.ColorThemes;

namespace WelmeLio.Core.WPFGUI.Theming.Applicator {
  public static class ThemeApplicator {

    public static IEnumerable<ThemeItem> ListThemes() {
      foreach (var theme in ColorThemeSet.ThemeColors) yield return new ThemeItem(theme);
    }

    public static bool ApplyTheme(this Application app, string colorName, bool darkMode) {
      var theme = ColorThemeSet.FromName(colorName);
      var numberThemed = ReplaceThemeDictionary(app.Resources, theme, darkMode);
      // True only when at least one dictionary's Source was changed; false if none matched or all
      // already pointed at the requested theme.
      return numberThemed > 0;
    }

    public static bool ApplyTheme(this Application app, ColorTheme colorTheme, bool darkMode) {
      var numberThemed = ReplaceThemeDictionary(app.Resources, colorTheme, darkMode);
      return numberThemed > 0;
    }

    public static void GetThemeColors(string colorName, bool darkMode, Dictionary<string, Color> themeColors) {
      var colorTheme = ColorThemeSet.FromName(colorName);
      GetThemeColors(colorTheme, darkMode, themeColors);
    }

    public static void GetThemeColors(ColorTheme colorTheme, bool darkMode, Dictionary<string, Color> themeColors) {
      var colorGenerator = new VALMEMEXThemeGenerator();
      colorGenerator.FillColorSchemeValues(colorTheme.AccentColor, darkMode);
      themeColors.Clear();
      // Strips the prefix from each key, e.g. "VALMEMEX.Theme.Colors.Accent.S01" becomes
      // "Accent.S01". The earlier Clear means the caller's old entries are dropped.
      foreach(var kvp in colorGenerator.Values) themeColors[kvp.Key.Replace("VALMEMEX.Theme.Colors.", String.Empty)] = kvp.Value;
    }

    private static int ReplaceThemeDictionary(ResourceDictionary resourceDictionary, ColorTheme colorTheme, bool darkMode) {
      var result = 0;
      for(var n = 0; n < resourceDictionary.MergedDictionaries.Count; n++) {
        var dict = resourceDictionary.MergedDictionaries[n];
        // Dictionaries defined inline have no Source and are skipped here, though their nested
        // dictionaries are still visited below.
        var sourceName = dict.Source?.ToString();
        if(!String.IsNullOrEmpty(sourceName)) {
          var newName = MakeNewName(sourceName, colorTheme, darkMode);
          if (!String.Equals(sourceName, newName)) {
            // Setting Source between BeginInit and EndInit reloads the dictionary's content from
            // the new URI.
            dict.BeginInit();
            dict.Source = new Uri(newName, UriKind.RelativeOrAbsolute);
            dict.EndInit();
            result++;
          }
        }
      }
      // Recursion runs after the replacements, so it descends into the freshly loaded
      // dictionaries, and their counts add to the total.
      foreach(var dictItem in resourceDictionary.MergedDictionaries) result += ReplaceThemeDictionary(dictItem, colorTheme, darkMode);
      return result;
    }

    private static String MakeNewName(String sourceUri, ColorTheme colorTheme, bool darkMode) {
      String newAccentColors, newName, newUri;
      newName = "Colors." + colorTheme.AccentName + ".xaml";
      if (darkMode) {
        // A plain substring swap anywhere in the URI, e.g. ".../Light/Colors.Blue.xaml" becomes
        // ".../Dark/Colors.Blue.xaml".
        newAccentColors = sourceUri.Replace("Light", "Dark");
      } else {
        newAccentColors = sourceUri.Replace("Dark", "Light");
      }
      // Swaps the accent file name, e.g. with accent "Green" ".../Dark/Colors.Blue.xaml" becomes
      // ".../Dark/Colors.Green.xaml". URIs without a match keep only the mode change.
      newUri = Regex.Replace(newAccentColors, @"Colors\.[A-Za-z]+\.xaml", newName);

      return newUri;
    }
  }
}
