using System;
using System.Windows.Input;
using DataTools.WPFGUI.Contract;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.Text.Helper;
using WelmeLio.Core.Text.TextFile;

namespace DataTools.WPFGUI.WindowView.Options
{
  /// <summary>
  /// Options window: the default values new operations start from, read from the settings and
  /// written back on save, under the keys the resource service reads.
  /// </summary>
  public class WindowOptionsModel : BaseWindowViewModel
  {
    private readonly ListEntryCollection<TextFileEncoding.EncodingSupported> _encodings = new ListEntryCollection<TextFileEncoding.EncodingSupported>();
    private readonly IDataToolsResourceService _sharedResource = ZoneApplication.Current.Services.Locate<IDataToolsResourceService>();
    private TextFileEncoding.EncodingSupported _encoding;
    private Int32 _maxCellSize;
    private RelayCommand _cmdSave;

    public WindowOptionsModel()
    {
      _encoding = _sharedResource.DefaultValues.Encoding;
      _maxCellSize = _sharedResource.DefaultValues.MaxCellSize;
    }

    public ListEntryCollection<TextFileEncoding.EncodingSupported> Encodings => _encodings;

    public TextFileEncoding.EncodingSupported Encoding
    {
      get => _encoding;
      set => SetAndNotify(ref _encoding, value);
    }

    public Int32 MaxCellSize
    {
      get => _maxCellSize;
      set => SetAndNotify(ref _maxCellSize, value);
    }

    public ICommand CommandSave => _cmdSave ?? (_cmdSave = new RelayCommand(ActionSave));

    /// <summary>
    /// The settings are written and the default values read again.
    /// </summary>
    private void ActionSave(Object objParam)
    {
      AppFacilities.AppSettings.SetValue("Defaults/Encoding", _encoding);
      AppFacilities.UserSettings.SetValue("File/MaxCellSize", _maxCellSize);
      AppFacilities.SaveSettings();
      _sharedResource.RefreshDefaultValues();
    }
  }
}
