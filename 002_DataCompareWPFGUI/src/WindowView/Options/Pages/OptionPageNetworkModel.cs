/*
 * Exposes the update options as properties over paths under Application/Updates/. Each getter
 * reads through the container's ApplicationSettings with a fallback, and each setter writes to the
 * same path.
 */
using DataCompare.WPFGUI.WindowView.Options.Pages.Shared;

namespace DataCompare.WPFGUI.WindowView.Options.Pages
{
    /// <summary>
    /// The options page for the network connection: the Application/Updates/* application settings
    /// that the update service reads.
    /// </summary>
    public class OptionPageNetworkModel : OptionPageBase
    {
        public OptionPageNetworkModel(WindowOptionsModel settingsContainer) : base(settingsContainer)
        {
        }

        public override string Title => "Network Settings";

        public bool UpdatesEnabled
        {
            // Updates count as on: true is returned until a value is stored.
            get => SettingsContainer.ApplicationSettings.GetValue("Application/Updates/Enabled", true);
            set => SettingsContainer.ApplicationSettings.SetValue("Application/Updates/Enabled", value);
        }

        /// <summary>
        /// Days between version checks.
        /// </summary>
        public int UpdatesCheckPeriod
        {
            // 7 is only the fallback while no value is stored. The setter passes any int on
            // unchanged, with no range applied here.
            get => SettingsContainer.ApplicationSettings.GetValue("Application/Updates/CheckPeriod", 7);
            set => SettingsContainer.ApplicationSettings.SetValue("Application/Updates/CheckPeriod", value);
        }

        public bool UpdatesDownload
        {
            get => SettingsContainer.ApplicationSettings.GetValue("Application/Updates/Download", true);
            set => SettingsContainer.ApplicationSettings.SetValue("Application/Updates/Download", value);
        }
    }
}
