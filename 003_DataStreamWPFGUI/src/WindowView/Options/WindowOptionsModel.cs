using DataStream.WPFGUI.WindowView.Options.Params;
using WelmeLio.ApplicationCore.WPF.ViewModel;

namespace DataStream.WPFGUI.WindowView.Options
{
    /// <summary>
    /// The options window: the application and user settings it is given.
    /// </summary>
    public class WindowOptionsModel : BaseWindowViewModel
    {
        private OptionsParams _parameters;

        public OptionsParams Parameters
        {
            get => _parameters;
            set => SetAndNotify(ref _parameters, value);
        }
    }
}
