using WelmeLio.Core.WPFGUI.Theme.WindowStyle;

namespace DataTools.WPFGUI.WindowView.Options
{
  /// <summary>
  /// Interaction logic for WindowOptions.xaml
  /// </summary>
  public partial class WindowOptions : ThemeWindow
  {
    public WindowOptions()
    {
      InitializeComponent();
    }
  }
}
