/*
 * Pairs the application and user settings handed to the options window; both are set once in the
 * constructor and cannot be replaced.
 */
using WelmeLio.Core.Architecture.Settings;

namespace DataStream.WPFGUI.WindowView.Options.Params
{
    /// <summary>
    /// The settings the options window edits.
    /// </summary>
    public class OptionsParams
    {
        public OptionsParams(Setting appSettings, Setting userSettings)
        {
            AppSettings = appSettings;
            UserSettings = userSettings;
        }

        public Setting AppSettings { get; }

        public Setting UserSettings { get; }
    }
}
