using System.Windows.Controls;

namespace DataTools.WPFGUI.WindowView.Main.PanelOperation
{
  /// <summary>
  /// Interaction logic for OperationPanel_SplitRow.xaml
  /// </summary>
  public partial class OperationPanel_SplitRow : UserControl
  {
    public OperationPanel_SplitRow()
    {
      InitializeComponent();
    }
  }
}
