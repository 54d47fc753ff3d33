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
        private int _maxRecentFiles;
        private int _maxCellSize;
        private EncodingSupported _defaultEncoding;
        private Format _defaultCellSeparator;
        private Format _defaultLineSeparator;
        private bool _appendExtraLine;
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

        public int MaxRecentFiles { get => _maxRecentFiles; set => SetAndNotify(ref _maxRecentFiles, value); }

        public int MaxCellSize { get => _maxCellSize; set => SetAndNotify(ref _maxCellSize, value); }

        public EncodingSupported DefaultEncoding { get => _defaultEncoding; set => SetAndNotify(ref _defaultEncoding, value); }

        public Format DefaultCellSeparator { get => _defaultCellSeparator; set => SetAndNotify(ref _defaultCellSeparator, value); }

        public Format DefaultLineSeparator { get => _defaultLineSeparator; set => SetAndNotify(ref _defaultLineSeparator, value); }

        public bool AppendExtraLine { get => _appendExtraLine; set => SetAndNotify(ref _appendExtraLine, value); }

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
