using DataApp.Shared.WPFGUI.Helper;
using DataStream.WPFGUI.WindowView.Options.Params;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Text.Helper;
using static WelmeLio.Core.Text.Extensions.LineBreak;
using static WelmeLio.Core.Text.TextFile.TextFileEncoding;

namespace DataStream.WPFGUI.WindowView.Options
{
    /// <summary>
    /// The options window: the application and user settings it is given. The values are read
    /// when the settings are given and written back only by SaveSettings (the window's OK).
    /// </summary>
    public class WindowOptionsModel : BaseWindowViewModel
    {
        private OptionsParams _parameters;
        private readonly ListEntryCollection<EncodingSupported> _listEncodings = new ListEntryCollection<EncodingSupported>(() => DropDownLists.GetTextFileEncoding(false));

        public OptionsParams Parameters
        {
            get => _parameters;
            set
            {
                if (SetAndNotify(ref _parameters, value) && value != null)
                {
                    // The same paths and defaults that the resource service reads.
                    MaxRecentFiles = value.UserSettings.GetValue("File/MaxRecentFiles", 10);
                    MaxCellSize = value.UserSettings.GetValue("File/MaxCellSize", 128);
                    DefaultEncoding = value.AppSettings.GetValue("Defaults/Encoding", EncodingSupported.UTF8);
                    DefaultCellSeparator = value.AppSettings.GetValue("Defaults/CellSeperator", Format.CRNL);
                    DefaultLineSeparator = value.AppSettings.GetValue("Defaults/LineSeperator", Format.CRNL);
                    AppendExtraLine = value.AppSettings.GetValue("Defaults/AppendExtraLine", false);
                }
            }
        }

        public ListEntryCollection<EncodingSupported> Encodings => _listEncodings;

        public int MaxRecentFiles { get; set; }

        public int MaxCellSize { get; set; }

        public EncodingSupported DefaultEncoding { get; set; }

        public Format DefaultCellSeparator { get; set; }

        public Format DefaultLineSeparator { get; set; }

        public bool AppendExtraLine { get; set; }

        public void SaveSettings()
        {
            _parameters.UserSettings.SetValue("File/MaxRecentFiles", MaxRecentFiles);
            _parameters.UserSettings.SetValue("File/MaxCellSize", MaxCellSize);
            _parameters.AppSettings.SetValue("Defaults/Encoding", DefaultEncoding);
            _parameters.AppSettings.SetValue("Defaults/CellSeperator", DefaultCellSeparator);
            _parameters.AppSettings.SetValue("Defaults/LineSeperator", DefaultLineSeparator);
            _parameters.AppSettings.SetValue("Defaults/AppendExtraLine", AppendExtraLine);
            // The saved theme is applied again, as after every Options save.
            ZoneApplication.Current.Services.Locate<IAppVisualService>().ApplyCurrentTheme();
        }
    }
}
