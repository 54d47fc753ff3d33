/*
 * Loads the stored accent name and color mode from user settings and turns the mode into a
 * dark-mode flag. It then applies the theme and builds the color scheme with a transparent base
 * color, in that order.
 */
using DataApp.Shared.WPFGUI.Services;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.Theming.Constant;
using System.Windows.Media;

namespace DataStream.WPFGUI.Services
{
  public class DataStreamAppVisualService : DataGearAppVisualService
  {
    public DataStreamAppVisualService()
    {

    }

    public override void ApplyCurrentTheme()
    {
      IAppFacilitiesService facilities = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();

      // Falls back to "Blue" when no accent is stored.
      AccentName = facilities.UserSettings.GetValue<string>( "Appearance/ColorTheme", "Blue" );

      switch ( facilities.UserSettings.GetValue<ColorMode>( "Appearance/ColorMode", ColorMode.System ) )
      {
        case ColorMode.System:
          // System mode follows the current Windows light or dark setting.
          DarkMode = !IsWindowsThemeLight();
          break;

        case ColorMode.Light:
          DarkMode = false;
          break;

        case ColorMode.Dark:
          DarkMode = true;
          break;
      }

      ApplyTheme();

      Scheme = CreateColorSchema( Colors.Transparent );
    }
  }
}
