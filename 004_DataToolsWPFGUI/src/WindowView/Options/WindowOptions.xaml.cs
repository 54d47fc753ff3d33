using System.Windows;

namespace DataTools.WPFGUI.WindowView.Options
{
  /// <summary>
  /// Interaction logic for WindowOptions.xaml
  /// </summary>
  public partial class WindowOptions : Window
  {
    public WindowOptions()
    {
      InitializeComponent();
    }
  }
}
