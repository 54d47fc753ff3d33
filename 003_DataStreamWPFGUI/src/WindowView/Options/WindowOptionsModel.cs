using DataStream.WPFGUI.WindowView.Options.Params;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;

namespace DataStream.WPFGUI.WindowView.Options
{
    /// <summary>
    /// The options window: the application and user settings it is given. The values are read
    /// when the settings are given and written back only by SaveSettings (the window's OK).
    /// </summary>
    public class WindowOptionsModel : BaseWindowViewModel
    {
        private OptionsParams _parameters;
        private int _maxRecentFiles;

        public OptionsParams Parameters
        {
            get => _parameters;
            set
            {
                if (SetAndNotify(ref _parameters, value) && value != null)
                {
                    // The same paths and defaults that the resource service reads.
                    MaxRecentFiles = value.UserSettings.GetValue("File/MaxRecentFiles", 10);
                }
            }
        }

        public int MaxRecentFiles { get => _maxRecentFiles; set => SetAndNotify(ref _maxRecentFiles, value); }

        public void SaveSettings()
        {
            _parameters.UserSettings.SetValue("File/MaxRecentFiles", MaxRecentFiles);
            // The saved theme is applied again, as after every Options save.
            ZoneApplication.Current.Services.Locate<IAppVisualService>().ApplyCurrentTheme();
        }
    }
}
