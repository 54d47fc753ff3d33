/*
 * Supplies the comparison and scheme highlight schemas, creating each on first use, and sets the
 * colour theme from the user's appearance settings. The two highlight properties keep their
 * instances for the life of the service. ApplyCurrentTheme reads the accent and colour mode, sets
 * AccentName and DarkMode, and only then calls ApplyTheme.
 */
using DataApp.Shared.WPFGUI.AppearanceManagement.Model;
using DataApp.Shared.WPFGUI.Services;
using DataCompare.WPFGUI.Model;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.Extensions;

namespace DataCompare.WPFGUI.Services
{
    public class DataCompareAppVisualService : DataGearAppVisualService
    {
        /// <summary>
        /// Stays null until the matching property is first read, then holds that single instance.
        /// </summary>
        private GridCompareHighlight _gridCompareHighlight;
        private GridSchemeHighlight _gridSchemeHighlight;

        public DataCompareAppVisualService()
        {
        }

        public GridCompareHighlight CompareHighlight
        {
            get
            {
                if (_gridCompareHighlight == null)
                {
                    _gridCompareHighlight = GridCompareHighlight.CreateSchema();
                }
                return _gridCompareHighlight;
            }
        }

        public GridSchemeHighlight SchemeHighlight
        {
            get
            {
                if (_gridSchemeHighlight == null)
                {
                    _gridSchemeHighlight = GridSchemeHighlight.CreateSchema();
                }
                return _gridSchemeHighlight;
            }
        }

        public override void ApplyCurrentTheme()
        {
            // Settings come from the facilities service found through the running application's
            // service locator.
            IAppFacilitiesService appFacilities = ApplicationInstance.Current.Services.Locate<IAppFacilitiesService>();

            AccentName = appFacilities.UserSettings.GetValue("Appearance/ColorTheme", "Blue");

            // The mode defaults to System when no setting is stored.
            switch (appFacilities.UserSettings.GetValue("Appearance/ColorMode", WelmeLio.Core.WPFGUI.Theming.Constant.ColorMode.System))
            {
                case WelmeLio.Core.WPFGUI.Theming.Constant.ColorMode.System:
                    // System mode follows Windows, so dark mode is on whenever the Windows theme
                    // is not light.
                    DarkMode = !IsWindowsThemeLight();
                    break;

                case WelmeLio.Core.WPFGUI.Theming.Constant.ColorMode.Light:
                    DarkMode = false;
                    break;

                case WelmeLio.Core.WPFGUI.Theming.Constant.ColorMode.Dark:
                    DarkMode = true;
                    break;
            }
            // Runs after AccentName and DarkMode are set, so the theme uses both new values.
            ApplyTheme();
        }
    }
}
